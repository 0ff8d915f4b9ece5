// Stands in for the licence center: a WCF service for ALock35Server.ILicenseCenter (net.tcp,
// security None) that refuses every request.
//   RegisterDorroLorInstallation  -1  (activation refused)
//   GetNewLicense .. GetNewLicense5  -2  (no licence for this hardware key), newLicense null
// Usage: mono LicenseCenter.exe [address]   (default net.tcp://127.0.0.1:8734/LicenseCenter);
// runs until it is killed.
using System;
using System.ServiceModel;
using System.Threading;

namespace LicenseCenterStandIn
{
    public class LicenseCenter : ALock35Server.ILicenseCenter
    {
        public const int ActivationRefused = -1;
        public const int NoLicense = -2;

        private static int refuse(int code, string request, string hardwareKey)
        {
            Console.WriteLine(DateTime.Now.ToString("s") + " " + request + " for " + hardwareKey + ": refused (" + code + ")");
            return code;
        }

        public int RegisterDorroLorInstallation(string activationPassword, string hardwareKeyToRegiser)
        {
            return refuse(ActivationRefused, "RegisterDorroLorInstallation", hardwareKeyToRegiser);
        }

        public int GetNewLicense(out string newLicense, string registeredHardwareKey)
        {
            newLicense = null;
            return refuse(NoLicense, "GetNewLicense", registeredHardwareKey);
        }

        public int GetNewLicense2(out string newLicense, string registeredHardwareKey, string clientInfo)
        {
            newLicense = null;
            return refuse(NoLicense, "GetNewLicense2", registeredHardwareKey);
        }

        public int GetNewLicense3(out string newLicense, string registeredHardwareKey, string clientInfo, string clientInfo2, string clientInfo3)
        {
            newLicense = null;
            return refuse(NoLicense, "GetNewLicense3", registeredHardwareKey);
        }

        public int GetNewLicense4(out string newLicense, string registeredHardwareKey, string clientInfo, string clientInfo2, string clientInfo3, string clientInfo4)
        {
            newLicense = null;
            return refuse(NoLicense, "GetNewLicense4", registeredHardwareKey);
        }

        public int GetNewLicense5(out string newLicense, string registeredHardwareKey, string clientInfo, string clientInfo2, string clientInfo3, string clientInfo4, string clientInfo5)
        {
            newLicense = null;
            return refuse(NoLicense, "GetNewLicense5", registeredHardwareKey);
        }
    }

    public static class Program
    {
        /// <summary>Hosts the licence center at address (net.tcp, security None).</summary>
        public static ServiceHost Open(string address)
        {
            var host = new ServiceHost(typeof(LicenseCenter));
            host.AddServiceEndpoint(typeof(ALock35Server.ILicenseCenter), new NetTcpBinding(SecurityMode.None), address);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "net.tcp://127.0.0.1:8734/LicenseCenter";
            Open(address);
            Console.WriteLine("Licence center stand-in listening on " + address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
