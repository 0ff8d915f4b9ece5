using System;

namespace Tools
{
    /// <summary>
    /// Runs code under another Windows account (LogonUser). Only non-administrators get here, and
    /// a Windows logon doesn't exist on this system: the constructor refuses with its reason.
    /// </summary>
    public class Impersonator : IDisposable
    {
        public Impersonator(string userName, string domainName, string password)
        {
            throw new System.Security.SecurityException("Die Anmeldung als \"" + (string.IsNullOrEmpty(domainName) ? "" : domainName + "\\") + userName + "\" ist nicht möglich: Windows-Anmeldungen gibt es auf diesem System nicht. Bitte starten Sie den Servermanager als Administrator.");
        }

        public void Dispose()
        {
        }
    }
}
