using System;
using Microsoft.Win32;

namespace QuaraVia
{
    /// <summary>
    /// The licence service's registry key, with the same view rule as WSControllerForm: a 64-bit
    /// process goes through Wow6432Node.
    /// </summary>
    public static class LicenseServiceRegistry
    {
        public static string KeyPath
        {
            get { return IntPtr.Size == 8 ? "Software\\Wow6432Node\\MivoVanLicenseService" : "Software\\MivoVanLicenseService"; }
        }

        /// <summary>
        /// A missing key, a missing value or a non-string value gives null.
        /// </summary>
        public static string GetValue(string name)
        {
            using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(KeyPath, false))
            {
                return regKey == null ? null : regKey.GetValue(name, null) as string;
            }
        }

        public static void SetValue(string name, string value)
        {
            using (RegistryKey regKey = Registry.LocalMachine.CreateSubKey(KeyPath))
            {
                regKey.SetValue(name, value ?? string.Empty);
            }
        }
    }
}
