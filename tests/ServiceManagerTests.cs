/*
 * Installs the update service with installutil run under mono, drives it through
 * ServiceController, and checks the client check it runs at start against a local UpdateServer
 * whose URL and server version are written to the registry. The constructor copies the service's
 * build output into a fresh temp folder and publishes a client file plus a version XML naming that
 * file's md5 and URL. Each test sets m_installed right after installing and clears it after
 * uninstalling. Dispose uninstalls only while the flag is set, then disposes the server and
 * deletes the folder, so a failed assertion still removes the service.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;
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
        /// <summary>
        /// The tests look the service up by this exact name after installing, so it has to be the
        /// name the ProjectInstaller registers.
        /// </summary>
        private const string Name = "MivoVanUpdateService";
        /// <summary>
        /// Upper bound for every WaitForStatus; when it runs out, WaitForStatus throws and the test
        /// fails.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);
        private readonly UpdateServer m_server = new UpdateServer();
        /// <summary>
        /// The GUID gives each test instance its own install folder, since xUnit constructs the
        /// class anew for every test.
        /// </summary>
        private readonly string m_installDir = Path.Combine(Path.GetTempPath(), "mivovan-" + Guid.NewGuid().ToString("N"));
        private readonly string m_program;
        /// <summary>
        /// True only between a successful install and the matching uninstall; Dispose reads it to
        /// decide whether installutil /u is needed.
        /// </summary>
        private bool m_installed;

        public ServiceManagerTests()
        {
            // The update service's build output (beside the tests), installed in a folder of its own.
            Directory.CreateDirectory(m_installDir);
            // File.Copy throws if any of these is missing from the test output, so the constructor
            // fails before anything is installed.
            foreach (string file in new[] { "MivoVanUpdateService.exe", "RalbeRen.dll", "System.ServiceProcess.dll" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(m_installDir, file));
            }
            m_program = Path.Combine(m_installDir, "MivoVanUpdateService.exe");

            // The value AddFile returns goes into the md5 attribute of the version XML, next to
            // the URL the client file is served from.
            string md5 = m_server.AddFile("MivoVanClient_26_0_1_0.exe", "client 26.0.1.0");
            m_server.AddFile("mneo_server_version_26.xml",
                "<DorroLorLookup><DorroLor><version>26.1.0.0</version>" +
                "<allowedClientVersion md5=\"" + md5 + "\" url=\"" + m_server.Url + "MivoVanClient_26_0_1_0.exe\">26.0.1.0</allowedClientVersion>" +
                "</DorroLor></DorroLorLookup>");
            // Matches the version element in the XML, and the log assertions below expect to see
            // it reported.
            UpdateServer.SetRegistry("ServerVersion", "26.1.0.0");
            // The slow-server test overwrites this value before installing.
            UpdateServer.SetRegistry("updateUrl", m_server.Url);
        }

        public void Dispose()
        {
            // Skipped when nothing was installed or a test already uninstalled, because
            // installutil /u on an absent service would fail the exit-code assertion.
            if (m_installed)
            {
                InstallUtil("/u", m_program);
            }
            m_server.Dispose();
            Directory.Delete(m_installDir, true);
        }

        private static bool IsListed(string name)
        {
            // Exact, case-sensitive comparison of ServiceName.
            return ServiceController.GetServices().Any(s => s.ServiceName == name);
        }

        internal static void InstallUtil(params string[] args)
        {
            string installUtil = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "installutil.exe");
            // Each argument is wrapped in double quotes so paths containing spaces reach
            // installutil as one argument.
            using (Process process = Process.Start(new ProcessStartInfo("mono", "\"" + installUtil + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
            }))
            {
                process.WaitForExit();
                // Any nonzero exit from installutil fails the calling test immediately.
                Assert.Equal(0, process.ExitCode);
            }
        }

        internal static string ProcessId(string service)
        {
            // The first line of /tmp/<service>.lock is read as the service's process id; a
            // different value after a restart shows that a new process took over.
            return File.ReadAllLines("/tmp/" + service + ".lock")[0];
        }

        /// <summary>An upgrade's Commit, as the Windows installer runs it: the old product's code in the context.</summary>
        internal static void Commit(Installer installer)
        {
            // A fresh InstallContext means Commit sees only the OldProductCode parameter set here.
            installer.Context = new InstallContext();
            installer.Context.Parameters["OldProductCode"] = "{00000000-0000-0000-0000-000000000001}";
            // The empty Hashtable is the saved state Commit receives; there is no preceding
            // Install step whose state could be passed on.
            installer.Commit(new Hashtable());
        }

        [Fact]
        public void InstalledServiceIsListedStartsWithItsCheckAndStops()
        {
            // Fails before anything is installed, so m_installed stays false and Dispose leaves an
            // existing service alone.
            Assert.False(IsListed(Name), Name + " is installed on this machine already.");

            InstallUtil(m_program);
            m_installed = true;

            // Listed, and started by the ProjectInstaller's Commit; its client check runs at start.
            ServiceController controller = ServiceController.GetServices(".").Single(s => s.ServiceName == Name);
            controller.WaitForStatus(ServiceControllerStatus.Running, Timeout);
            string log = Path.Combine(m_installDir, "MivoVanClient", "log.txt");
            // WaitUntil polls because the log may not exist yet, or may not have this line yet,
            // when the service first reports Running.
            Assert.True(LicenseServiceHost.WaitUntil(() => File.Exists(log) && File.ReadAllText(log).Contains("new client version successfully downloaded and validated.")));
            Assert.Contains("Installed Server Version found: 26.1.0.0", File.ReadAllText(log));
            Assert.True(File.Exists(Path.Combine(m_installDir, "MivoVanClient", "MivoVanClient_26_0_1_0.exe")));

            // The update service doesn't accept pause (no CanPauseAndContinue): Windows refuses it.
            Assert.False(controller.CanPauseAndContinue);
            // ServiceController.Pause throws InvalidOperationException when the service cannot
            // pause.
            Assert.Throws<InvalidOperationException>(() => controller.Pause());

            Assert.True(controller.CanStop);
            controller.Stop();
            controller.WaitForStatus(ServiceControllerStatus.Stopped, Timeout);
            // A stopped service reports that it cannot be stopped again.
            Assert.False(controller.CanStop);

            controller.Start();
            controller.WaitForStatus(ServiceControllerStatus.Running, Timeout);

            // An upgrade's Commit restarts the running service.
            string pid = ProcessId(Name);
            // A new ProjectInstaller with an old product code in its context; the process id read
            // just before must change, so a plain Running status alone would not prove a restart.
            Commit(new MivoVanUpdateService.ProjectInstaller());
            controller.WaitForStatus(ServiceControllerStatus.Running, Timeout);
            Assert.NotEqual(pid, ProcessId(Name));

            // Uninstalling stops it and unlists it.
            InstallUtil("/u", m_program);
            m_installed = false;
            // ServiceController caches Status, so without Refresh the stale Running value would be
            // read.
            controller.Refresh();
            Assert.Equal(ServiceControllerStatus.Stopped, controller.Status);
            Assert.False(IsListed(Name));
            // A name that was never installed must also read false, so the previous assertion is
            // not met trivially.
            Assert.False(IsListed("MivoVanNoSuchService"));
        }

        [Fact]
        public void ServiceRunsWhileItsCheckAtStartWaitsForASlowUpdateServer()
        {
            // An update server that takes the connection and does not answer.
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            // Port 0 lets the system pick a free port, which LocalEndpoint then reports. The
            // listener never accepts, so the service's request connects but gets no answer.
            listener.Start();
            try
            {
                UpdateServer.SetRegistry("updateUrl", "http://" + listener.LocalEndpoint + "/");
                InstallUtil(m_program);
                m_installed = true;

                new ServiceController(Name).WaitForStatus(ServiceControllerStatus.Running, Timeout);
                string log = Path.Combine(m_installDir, "MivoVanClient", "log.txt");
                // Waits only for the version line; the download never finishes against this
                // server, and the test shows the service still reached Running and logged.
                Assert.True(LicenseServiceHost.WaitUntil(() => File.Exists(log) && File.ReadAllText(log).Contains("Installed Server Version found: 26.1.0.0")));
            }
            finally
            {
                // In finally so the port is released even when an assertion fails; Dispose then
                // uninstalls the service.
                listener.Stop();
            }
        }
    }
}
