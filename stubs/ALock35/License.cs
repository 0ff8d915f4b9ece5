// Stands in for the licence-key library ALock35 that belongs with the licence center: it
// computes this machine's hardware key from real machine data and refuses every licence key.
// Only the members the licence service and the server manager's online activation call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace ALock35
{
    public static class HardwareKey
    {
        /// <summary>
        /// This machine's hardware key: the SHA-256 of the machine id, the MAC addresses and the
        /// processor model, as five groups of four hex digits.
        /// </summary>
        public static string Compute()
        {
            var parts = new List<string>();
            parts.Add(ReadFirstLine("/etc/machine-id") ?? Environment.MachineName);
            parts.AddRange(NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => n.GetPhysicalAddress().ToString())
                .Where(mac => mac.Length > 0 && mac.Trim('0').Length > 0)
                .OrderBy(mac => mac, StringComparer.Ordinal));
            parts.Add(CpuModel() ?? Environment.ProcessorCount.ToString());

            using (var sha = SHA256.Create())
            {
                string hex = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(string.Join("|", parts)))).Replace("-", "");
                return string.Join("-", Enumerable.Range(0, 5).Select(i => hex.Substring(i * 4, 4)));
            }
        }

        private static string ReadFirstLine(string path)
        {
            try
            {
                string line = File.Exists(path) ? File.ReadLines(path).FirstOrDefault() : null;
                return string.IsNullOrWhiteSpace(line) ? null : line.Trim();
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string CpuModel()
        {
            try
            {
                if (!File.Exists("/proc/cpuinfo"))
                    return null;
                string line = File.ReadLines("/proc/cpuinfo").FirstOrDefault(l => l.StartsWith("model name"));
                return line == null ? null : line.Substring(line.IndexOf(':') + 1).Trim();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// A decoded licence. The stand-in never makes one: Decode refuses every key.
    /// </summary>
    public sealed class License
    {
        private License()
        {
        }

        public int MaxClients { get; private set; }
        public int MaxCompanies { get; private set; }
        public int FeaturePacketNumber { get; private set; }
        public string FeaturePacketName { get; private set; }
        public List<int> Features { get; private set; }
        public bool StorageModulAvailable { get; private set; }
        public bool AcquisitionBotAvailable { get; private set; }
        public int MaxBingMapsCalls { get; private set; }
        public DateTime? ExpirationDate { get; private set; }

        /// <summary>
        /// The licence that licenseKey holds for the machine with hardwareKey, or null when the
        /// key is not valid for it. The stand-in has no key format: every key is refused.
        /// </summary>
        public static License Decode(string licenseKey, string hardwareKey)
        {
            return null;
        }
    }
}
