using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using Microsoft.Win32;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The update service installed with installutil through its ProjectInstaller and driven with
    /// ServiceController as the server manager drives it, against a local update server. It must
    /// not be installed on this machine already (stubs/install.sh -u removes it).
    /// </summary>
    [Collection("registry")]
    public class ServiceManagerTests : IDisposable
    {
        private const string Name = "MivoVanUpdateService";
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);
        private readonly UpdateServer m_server = new UpdateServer();
        private readonly string m_installDir = Path.Combine(Path.GetTempPath(), "mivovan-" + Guid.NewGuid().ToString("N"));
        private readonly string m_program;
        private bool m_installed;

        public ServiceManagerTests()
        {
            // The update service's build output (beside the tests), installed in a folder of its own.
            Directory.CreateDirectory(m_installDir);
            foreach (string file in new[] { "MivoVanUpdateService.exe", "RalbeRen.dll", "System.ServiceProcess.dll" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(m_installDir, file));
            }
            m_program = Path.Combine(m_installDir, "MivoVanUpdateService.exe");

            string md5 = m_server.AddFile("MivoVanClient_26_0_1_0.exe", "client 26.0.1.0");
            m_server.AddFile("mneo_server_version_26.xml",
                "<DorroLorLookup><DorroLor><version>26.1.0.0</version>" +
                "<allowedClientVersion md5=\"" + md5 + "\" url=\"" + m_server.Url + "MivoVanClient_26_0_1_0.exe\">26.0.1.0</allowedClientVersion>" +
                "</DorroLor></DorroLorLookup>");
            UpdateServer.SetRegistry("ServerVersion", "26.1.0.0");
            UpdateServer.SetRegistry("updateUrl", m_server.Url);
            // The service reads them in its own process, and Mono writes registry changes out later.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(UpdateServer.RegistryPath, true))
            {
                key.Flush();
            }
        }

        public void Dispose()
        {
            if (m_installed)
            {
                InstallUtil("/u", m_program);
            }
            m_server.Dispose();
            Directory.Delete(m_installDir, true);
        }

        private static bool IsListed(string name)
        {
            return ServiceController.GetServices().Any(s => s.ServiceName == name);
        }

        internal static void InstallUtil(params string[] args)
        {
            string installUtil = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "installutil.exe");
            using (Process process = Process.Start(new ProcessStartInfo("mono", "\"" + installUtil + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
            }))
            {
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }

        [Fact]
        public void InstalledServiceIsListedStartsWithItsCheckAndStops()
        {
            Assert.False(IsListed(Name), Name + " is installed on this machine already.");

            InstallUtil(m_program);
            m_installed = true;

            // Listed, and started by the ProjectInstaller's Commit; its client check ran at start.
            ServiceController controller = ServiceController.GetServices(".").Single(s => s.ServiceName == Name);
            controller.WaitForStatus(ServiceControllerStatus.Running, Timeout);
            string log = File.ReadAllText(Path.Combine(m_installDir, "MivoVanClient", "log.txt"));
            Assert.Contains("Installed Server Version found: 26.1.0.0", log);
            Assert.Contains("new client version successfully downloaded and validated.", log);
            Assert.True(File.Exists(Path.Combine(m_installDir, "MivoVanClient", "MivoVanClient_26_0_1_0.exe")));

            // The update service doesn't accept pause (no CanPauseAndContinue): Windows refuses it.
            Assert.False(controller.CanPauseAndContinue);
            Assert.Throws<InvalidOperationException>(() => controller.Pause());

            Assert.True(controller.CanStop);
            controller.Stop();
            controller.WaitForStatus(ServiceControllerStatus.Stopped, Timeout);
            Assert.False(controller.CanStop);

            controller.Start();
            controller.WaitForStatus(ServiceControllerStatus.Running, Timeout);

            // Uninstalling stops it and unlists it.
            InstallUtil("/u", m_program);
            m_installed = false;
            controller.Refresh();
            Assert.Equal(ServiceControllerStatus.Stopped, controller.Status);
            Assert.False(IsListed(Name));
            Assert.False(IsListed("MivoVanNoSuchService"));
        }
    }
}
