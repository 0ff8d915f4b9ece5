using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Win32;

namespace Backend.Tests
{
    /// <summary>
    /// A local update server: python3's http.server over a temporary folder, on a free port of
    /// 127.0.0.1, with the licence service's registry key pointing at it.
    /// </summary>
    public sealed class UpdateServer : IDisposable
    {
        public static readonly string RegistryPath = Environment.Is64BitOperatingSystem
            ? @"Software\Wow6432Node\MivoVanLicenseService" : @"Software\MivoVanLicenseService";

        public readonly string Folder = Path.Combine(Path.GetTempPath(), "updateserver-" + Guid.NewGuid().ToString("N"));
        public readonly string Url;
        private readonly Process m_process;

        public UpdateServer()
        {
            Directory.CreateDirectory(Folder);
            int port = FreePort();
            Url = "http://127.0.0.1:" + port + "/";
            m_process = Process.Start(new ProcessStartInfo("python3", "-m http.server " + port + " --bind 127.0.0.1")
            {
                WorkingDirectory = Folder,
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true,
            });
            m_process.ErrorDataReceived += (s, e) => { };
            m_process.BeginErrorReadLine();
            WaitForPort(port, "update server");
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Waits up to ten seconds until a server listens on the port of 127.0.0.1.</summary>
        public static void WaitForPort(int port, string server)
        {
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (var client = new TcpClient("127.0.0.1", port)) { return; }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException(server + " did not start");
        }

        /// <summary>Writes a file into the served folder and returns its MD5 as lower-case hex.</summary>
        public string AddFile(string name, string content)
        {
            string path = Path.Combine(Folder, name);
            File.WriteAllText(path, content);
            return Md5(path);
        }

        public static string Md5(string path)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(path))).Replace("-", "").ToLowerInvariant();
            }
        }

        public static string GetRegistry(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryPath))
            {
                return key == null ? null : key.GetValue(name) as string;
            }
        }

        public static void SetRegistry(string name, string value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(RegistryPath))
            {
                key.SetValue(name, value);
                // A service reads it in its own process, and Mono writes registry changes out later.
                key.Flush();
            }
        }

        public void Dispose()
        {
            try { m_process.Kill(); } catch (Exception) { }
            m_process.Dispose();
            Directory.Delete(Folder, true);
        }
    }
}
