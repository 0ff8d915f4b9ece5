/*
 * Drives the server manager form through FormDriver and checks its controls, the message boxes it
 * shows (collected in m_shown as "title: text") and the registry values it changes.
 * ServerManagerTests runs with no service installed and points the install folder and the task
 * scheduler at a temporary folder of its own. InstalledServer is a fixture that installs and
 * starts both services and hosts a licence center for them, then uninstalls everything on Dispose.
 * ServerManagerServiceTests use that fixture to start, stop and configure the running services
 * through the form. Both test classes share the "registry" collection, so they do not run at the
 * same time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using QuaraVia;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// What the server manager does without a running service. The licence service must not be
    /// installed on this machine (stubs/install.sh -u removes it).
    /// </summary>
    [Collection("registry")]
    public class ServerManagerTests : FormDriver, IDisposable
    {
        /// <summary>
        /// Every registry value these tests can change. The constructor registers each one with
        /// m_registry.Keep before any test touches it, and m_registry is disposed at the end of
        /// each test.
        /// </summary>
        private static readonly string[] Names = { "Path", "ServerVersion", "username", "connectionString", "umAddress", "umDnsIdentity", "licenseCenterAddress", "licenseCenterDnsIdentity", "tortevexWebAddress", "tortevexWebDnsIdentity", "updateUrl", "Key", "terminalserver_mode" };
        private readonly RegistryValues m_registry = new RegistryValues();
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder. It becomes
        /// the Path registry value and holds the MsSqlBackup folder and the task folder.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "servermanager-" + Guid.NewGuid().ToString("N"));

        public ServerManagerTests()
        {
            foreach (string name in Names)
            {
                m_registry.Keep(name);
            }
            // The MsSqlBackup subfolder must exist, because creating a backup plan writes
            // mssqlbackup.ini into it.
            Directory.CreateDirectory(Path.Combine(m_dir, "MsSqlBackup"));
            UpdateServer.SetRegistry("Path", m_dir);
            // The form builds its title from this value, so the first test's expected title
            // carries this version.
            UpdateServer.SetRegistry("ServerVersion", "26.1.0.0");
            // The task scheduler stand-in, with its tasks in this test's folder.
            string path = Environment.GetEnvironmentVariable("PATH");
            // The process environment outlives each test, so the scheduler folder is put on PATH
            // only once instead of at every construction. The ":" separator is the Unix PATH form.
            if (!path.Contains("stubs/schtasks"))
            {
                Environment.SetEnvironmentVariable("PATH", Path.Combine(SqlServerStandIn.RepoRoot, "stubs", "schtasks") + ":" + path);
            }
            // Unlike PATH, this is set on every construction, because each test has its own folder
            // and its tasks are deleted along with it.
            Environment.SetEnvironmentVariable("SCHTASKS_DIR", Path.Combine(m_dir, "tasks"));
        }

        public void Dispose()
        {
            m_registry.Dispose();
            // The deletion is recursive, so the ini, the tasks and any exported file go with the
            // folder.
            Directory.Delete(m_dir, true);
        }

        [Fact]
        public void OpenShowsVersionAboutAndBackupButtonsAndRefusesWithoutLicenceService()
        {
            // These are assigned inside Run's delegate and checked after Run returns. They start
            // as the opposite of the expected values, so an assignment that never runs fails the
            // asserts.
            string title = null, about = null;
            bool visible = true, create = false, edit = true;
            Run(() =>
            {
                var form = new WSControllerForm();
                title = form.Text;
                about = Field<TextBox>(form, "tb_about").Text;
                create = Field<Button>(form, "btn_createTask").Enabled;
                edit = Field<Button>(form, "btn_editBackupTask").Enabled;
                // Show raises Load, and DoEvents lets it finish. The form then reports the missing
                // service and hides itself, which is why visible is expected to be false.
                form.Show();
                Application.DoEvents();
                visible = form.Visible;
            }, Ok);

            Assert.Equal("MivoVan-Servermanager (26.1.0.0)", title);
            // about.txt ships beside the program; the form reads it from the program's folder
            // (under the test host, that of the host).
            string aboutFile = Path.Combine(Application.StartupPath, "about.txt");
            // When about.txt is missing, the box is expected to be empty.
            Assert.Equal(File.Exists(aboutFile) ? File.ReadAllText(aboutFile) : "", about);
            // Separately checks that the about.txt copied beside the test assembly names the
            // server manager.
            Assert.Contains("MivoVan-Servermanager", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "about.txt")));
            Assert.True(create);
            Assert.False(edit);
            // Ok answered exactly one message box, the refusal shown during Load.
            Assert.Equal(new[] { "MivoVan-Serverdienst nicht verfügbar.: Der MivoVan-Serverdienst ist auf diesem Computer nicht installiert." }, m_shown);
            Assert.False(visible);
        }

        [Fact]
        public void BackupPlanIsCreatedEditedAndDeleted()
        {
            string ini = Path.Combine(m_dir, "MsSqlBackup", "mssqlbackup.ini");
            var states = new List<string>();
            Run(() =>
            {
                var form = new WSControllerForm();
                // Encodes the create, edit and delete buttons as C, E and D, with "-" for a
                // disabled one. For example, "C--" means no plan exists.
                Func<string> state = () => (Field<Button>(form, "btn_createTask").Enabled ? "C" : "-") + (Field<Button>(form, "btn_editBackupTask").Enabled ? "E" : "-") + (Field<Button>(form, "btn_deleteTask").Enabled ? "D" : "-");
                states.Add(state());
                // Each click opens a dialog, answered in turn by the handlers after the delegate.
                // The first Fill completes the creation dialog and presses btn_ok, the second
                // changes only tb_time, and Yes confirms the deletion.
                Call(form, "btn_createTask_Click");
                // The expected ini shows that the SMTP fields nobody filled are written empty,
                // autodeletebackups is written false, and every line ends in Environment.NewLine.
                states.Add(state() + File.ReadAllText(ini));
                Call(form, "btn_editBackupTask_Click");
                // The edited task is read back and must carry the task name and the new time, now
                // with seconds.
                states.Add(state() + new MNeoBackupHelper().GetMivoVanBackupTask());
                Call(form, "btn_deleteTask_Click");
                states.Add(state());
            },
            Fill("btn_ok", "tb_backupdir", "/tmp/bak", "tb_server", "127.0.0.1\\SQLEXPRESS", "tb_database", "mneodb", "tb_user", "sa", "tb_password", "pw", "tb_mailto", "admin@localhost", "tb_time", "03:30"),
            Fill("btn_ok", "tb_time", "04:15"),
            Yes);

            Assert.Equal("C--", states[0]);
            Assert.Equal("-ED" + string.Join(Environment.NewLine, "backupdir = \"/tmp/bak\"", "server = \"127.0.0.1\\SQLEXPRESS\"", "database = \"mneodb\"", "user = \"sa\"", "password = \"pw\"",
                "smtpserver = \"\"", "smtpuser = \"\"", "smtppassword = \"\"", "smtpaddress = \"\"", "mailto = \"admin@localhost\"", "autodeletebackups = \"false\"") + Environment.NewLine, states[1]);
            Assert.StartsWith("-ED", states[2]);
            Assert.Contains("MivoVanBackup", states[2]);
            Assert.Contains(" 04:15:00", states[2]);
            Assert.Equal("C--", states[3]);
            Assert.Equal(new[] { "Backup-Plan erstellen: ", "Backup-Plan bearbeiten: ", "Backup-Plan löschen: Möchten Sie den bestehenden Backup-Plan löschen?" }, m_shown);
            // Deleting the plan leaves the ini file in place.
            Assert.Contains("database = \"mneodb\"", File.ReadAllText(ini));
        }

        [Fact]
        public void SettingsAreExportedAndImportedBack()
        {
            string file = Path.Combine(m_dir, "DorroLorConfig.xml");
            UpdateServer.SetRegistry("connectionString", "Data Source=127.0.0.1\\SQLEXPRESS;Initial Catalog=mneodb");
            UpdateServer.SetRegistry("licenseCenterAddress", "net.tcp://127.0.0.1:8734/LicenseCenter");
            // The import needs the update service's key too, as the installer leaves it.
            string updateKey = UpdateServer.RegistryPath.Replace("MivoVanLicenseService", "MivoVanUpdateService");
            object share;
            using (RegistryKey update = Registry.LocalMachine.CreateSubKey(updateKey))
            {
                // Keeps the earlier value, which is null when the value did not exist, so it can
                // be put back after the test.
                share = update.GetValue("FileShareName");
                update.SetValue("FileShareName", "MivoVanClient");
            }
            Run(() =>
            {
                var form = new WSControllerForm();
                // exportRegistry and importRegistry are private, so they are called through
                // reflection on a form that is never shown.
                typeof(WSControllerForm).GetMethod("exportRegistry", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { file });
                // Both values change between the export and the import, so the asserts prove the
                // import restored them from the file.
                UpdateServer.SetRegistry("connectionString", "changed");
                UpdateServer.SetRegistry("licenseCenterAddress", "changed");
                typeof(WSControllerForm).GetMethod("importRegistry", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { file });
            }, Ok);
            string importedShare;
            using (RegistryKey update = Registry.LocalMachine.CreateSubKey(updateKey))
            {
                importedShare = (string)update.GetValue("FileShareName");
                // Puts FileShareName back as it was, deleting it when it did not exist before.
                if (share == null)
                    update.DeleteValue("FileShareName");
                else
                    update.SetValue("FileShareName", share);
            }

            Assert.Equal("MivoVanClient", importedShare);
            Assert.Equal("Data Source=127.0.0.1\\SQLEXPRESS;Initial Catalog=mneodb", UpdateServer.GetRegistry("connectionString"));
            Assert.Equal("net.tcp://127.0.0.1:8734/LicenseCenter", UpdateServer.GetRegistry("licenseCenterAddress"));
            // The export writes each value as a Reg element with Key and Value attributes.
            Assert.Contains("<Reg Key=\"connectionString\" Value=\"Data Source=127.0.0.1\\SQLEXPRESS;Initial Catalog=mneodb\" />", File.ReadAllText(file));
            Assert.Equal(new[] { "MivoVan-Servermanager: Einstellungen erfolgreich importiert." }, m_shown);
        }

        [Fact]
        public void ImportOfABrokenFileIsRefusedAndChangesNothing()
        {
            string file = Path.Combine(m_dir, "broken.xml");
            // The XML stops in the middle of an element, so it cannot be parsed.
            File.WriteAllText(file, "<DorroLorConfig><MivoVanLicenseService><Reg Key=\"username\"");
            UpdateServer.SetRegistry("username", "Muster GmbH");
            Run(() =>
            {
                var form = new WSControllerForm();
                typeof(WSControllerForm).GetMethod("importRegistry", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { file });
            }, Ok);

            // The value set before the import must still be there, so the failed import wrote
            // nothing.
            Assert.Equal("Muster GmbH", UpdateServer.GetRegistry("username"));
            Assert.Equal(new[] { "MivoVan-Servermanager: Fehler beim Importieren der DorroLorConfig." }, m_shown);
        }
    }

    /// <summary>
    /// Both services installed with installutil in a folder of their own, as stubs/install.sh
    /// installs them, with the licence center stand-in hosted here; the licence-key stand-in
    /// refuses every key, so the server has no licence.
    /// </summary>
    public sealed class InstalledServer : IDisposable
    {
        /// <summary>
        /// The fixed port the installed licence service listens on. The start-failure test occupies
        /// this same port.
        /// </summary>
        public const string Address = "net.tcp://localhost:8523/MivoVanLicenseService";
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "mivovan-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// FreePort picks a port for the licence center host, and another call gives the update URL
        /// a port where nothing listens.
        /// </summary>
        public readonly string LicenseCenterAddress = "net.tcp://127.0.0.1:" + UpdateServer.FreePort() + "/LicenseCenter";
        private readonly System.ServiceModel.ServiceHost m_licenseCenter;
        private readonly RegistryValues m_registry = new RegistryValues();
        /// <summary>
        /// Installed in this order and uninstalled in reverse order in Dispose.
        /// </summary>
        private readonly string[] m_programs = { "MivoVanLicenseService.exe", "MivoVanUpdateService.exe" };

        public InstalledServer()
        {
            Directory.CreateDirectory(Dir);
            // These files are copied from the test output folder, and a missing one throws before
            // any service is installed.
            foreach (string file in new[] { "MivoVanLicenseService.exe", "MivoVanLicenseService.exe.config", "ALock35.dll", "MivoVanUpdateService.exe", "RalbeRen.dll", "System.ServiceProcess.dll" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(Dir, file));
            }
            // The licence center is opened before the services are installed, so the licence
            // service can reach it as soon as it starts.
            m_licenseCenter = LicenseCenterStandIn.Program.Open(LicenseCenterAddress);
            m_registry.Set("Path", Dir);
            m_registry.Set("ServerVersion", "26.1.0.0");
            m_registry.Set("username", "Muster GmbH");
            m_registry.Set("licenseCenterAddress", LicenseCenterAddress);
            m_registry.Set("licenseCenterDnsIdentity", "");
            m_registry.Set("connectionString", "Data Source=127.0.0.1\\SQLEXPRESS;Initial Catalog=mneodb");
            // No update server listens here: the update service's check only fails and is logged.
            m_registry.Set("updateUrl", "http://127.0.0.1:" + UpdateServer.FreePort() + "/");
            // If an install or a wait fails, Dispose removes whatever was already installed, and
            // then the exception is rethrown.
            try
            {
                foreach (string program in m_programs)
                {
                    ServiceManagerTests.InstallUtil(Path.Combine(Dir, program));
                    // WaitForStatus throws a TimeoutException after 60 seconds, which the catch
                    // below handles.
                    new ServiceController(Path.GetFileNameWithoutExtension(program)).WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(60));
                }
            }
            catch (Exception)
            {
                Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            // What was installed, also after an install that failed half-way.
            foreach (string program in m_programs.Reverse())
            {
                // Only services that are actually registered are uninstalled, so this also works
                // after a partial install.
                if (ServiceController.GetServices().Any(s => s.ServiceName == Path.GetFileNameWithoutExtension(program)))
                    ServiceManagerTests.InstallUtil("/u", Path.Combine(Dir, program));
            }
            // Abort closes the licence center host without waiting for open connections.
            m_licenseCenter.Abort();
            m_registry.Dispose();
            Directory.Delete(Dir, true);
        }
    }

    /// <summary>
    /// What the server manager does with both services installed and running, without a licence.
    /// </summary>
    [Collection("registry")]
    public class ServerManagerServiceTests : FormDriver, IClassFixture<InstalledServer>
    {
        /// <summary>
        /// One instance is shared by every test in this class, so the services stay installed from
        /// test to test.
        /// </summary>
        private readonly InstalledServer m_server;

        public ServerManagerServiceTests(InstalledServer server)
        {
            m_server = server;
        }

        /// <summary>
        /// The form as it opens: Load finds both services and reads the licence.
        /// </summary>
        private static WSControllerForm Open()
        {
            var form = new WSControllerForm();
            // Show raises Load, and DoEvents processes the pending messages so that Load has
            // finished before the form is returned.
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>The start, stop and third button enabled (S, T, P, or -) and the service's status.</summary>
        private static string State(Form form, string start, string stop, string third, string service)
        {
            // For example, "-TPRunning" means start is disabled, stop and the third button are
            // enabled, and the service is Running.
            return (Field<Button>(form, start).Enabled ? "S" : "-") + (Field<Button>(form, stop).Enabled ? "T" : "-")
                + (Field<Button>(form, third).Enabled ? "P" : "-") + new ServiceController(service).Status;
        }

        [Fact]
        public void ServicesAreStoppedStartedPausedContinuedAndTheUpdateServiceRestarted()
        {
            string log = Path.Combine(m_server.Dir, "MivoVanClient", "log.txt");
            // Counts the update service's check lines in its log, giving 0 while the log does not
            // exist yet.
            Func<int> checks = () => File.Exists(log) ? Regex.Matches(File.ReadAllText(log), "Looking for new client version").Count : 0;
            // the check at the install's start has begun
            Assert.True(LicenseServiceHost.WaitUntil(() => checks() > 0));
            // The baseline is taken after the first check, so each later step is measured from
            // here.
            int checksBefore = checks();
            var states = new List<string>();
            Run(() =>
            {
                WSControllerForm form = Open();
                // The fourth handler, a second start, continues the paused service. The states
                // recorded here are S--Stopped, -TPRunning, ST-Paused and -TPRunning.
                foreach (string handler in new[] { "ButtonStop_Click", "ButtonStart_Click", "ButtonPause_Click", "ButtonStart_Click" })
                {
                    Call(form, handler);
                    states.Add(State(form, "ButtonStart", "ButtonStop", "ButtonPause", "MivoVanLicenseService"));
                }
                // The update service checks for a client at each start; each step waits for the check
                // to begin, for a stop right after a start ends the check with the service.
                Action<string, int> update = (handler, checksAfter) =>
                {
                    Call(form, handler);
                    states.Add(State(form, "btn_updateServiceStart", "btn_updateServiceStop", "btn_updateServiceRestart", "MivoVanUpdateService"));
                    // If WaitUntil reports false, the assert fails with the handler's name as its
                    // message.
                    Assert.True(LicenseServiceHost.WaitUntil(() => checks() == checksBefore + checksAfter), handler);
                };
                // Stopping adds no check, starting adds one and restarting adds another, so the
                // expected totals run 0, 1, 2.
                update("btn_updateServiceStop_Click", 0);
                update("btn_updateServiceStart_Click", 1);
                update("btn_updateServiceRestart_Click", 2);
                // stopped outside the window, which shows it at its refresh
                var updateService = new ServiceController("MivoVanUpdateService");
                updateService.Stop();
                updateService.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(60));
                // A refresh only shows S--Stopped; it starts nothing, so the count stays at 2
                // until the next start makes it 3.
                update("btn_refresh_Click", 2);
                update("btn_updateServiceStart_Click", 3);
                form.Close();
            });

            // The first four states belong to the licence service and the last five to the update
            // service.
            Assert.Equal(new[] { "S--Stopped", "-TPRunning", "ST-Paused", "-TPRunning", "S--Stopped", "-TPRunning", "-TPRunning", "S--Stopped", "-TPRunning" }, states);
            // Reading the licence after the start and the continue reached the service.
            Assert.Empty(m_shown);
        }

        [Fact]
        public void LicenceServiceThatFailsToStartIsReportedAndLeftStopped()
        {
            var states = new List<string>();
            // Another program holds the licence service's port.
            var port = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Any, 8523);
            Run(() =>
            {
                WSControllerForm form = Open();
                Call(form, "ButtonStop_Click");
                port.Start();
                try
                {
                    Call(form, "ButtonStart_Click");
                }
                finally
                {
                    // The finally frees the port even if the start throws, so the second start can
                    // succeed.
                    port.Stop();
                }
                states.Add(State(form, "ButtonStart", "ButtonStop", "ButtonPause", "MivoVanLicenseService"));
                // With the port free again, this start succeeds and shows -TPRunning.
                Call(form, "ButtonStart_Click");
                states.Add(State(form, "ButtonStart", "ButtonStop", "ButtonPause", "MivoVanLicenseService"));
                form.Close();
            });

            Assert.Equal(new[] { "S--Stopped", "-TPRunning" }, states);
            Assert.Equal(new[] { "MivoVan-Servermanager: Der Dienst MivoVanLicenseService konnte nicht gestartet werden." }, m_shown);
        }

        [Fact]
        public void UpgradeCommitRestartsTheLicenceService()
        {
            // A different process id after the commit shows that the service process was
            // restarted.
            string pid = ServiceManagerTests.ProcessId("MivoVanLicenseService");
            ServiceManagerTests.Commit(new LicenseService.ProjectInstaller());
            new ServiceController("MivoVanLicenseService").WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(60));
            Assert.NotEqual(pid, ServiceManagerTests.ProcessId("MivoVanLicenseService"));
        }

        [Fact]
        public void LicenceTabBroadcastLocksAndUsersShowTheServiceWithoutALicence()
        {
            var locks = new List<string>();
            var users = new List<string>();
            string licence = null, broadcast = null;
            using (var client = new LicenseServiceClient(InstalledServer.Address))
            {
                // The lock is taken through the service before the form opens, so it shows up in
                // the lock list.
                Assert.True(client.Proxy.getLock("client-a", "anna", LicenseService.LockTypeEnum.TOUR, "42").lockAquired);
                Run(() =>
                {
                    WSControllerForm form = Open();
                    string[] fields = { "lb_keyIsValid", "tb_user", "tb_expiration", "tb_features", "tb_clientLicenses", "tb_currentClients", "tb_maxCompanies", "tb_bingMaps" };
                    foreach (string field in fields)
                        Field<Control>(form, field).Text = "?";
                    Call(form, "btn_refresh_Click");
                    // The field texts are joined with "|", followed by the two checkbox states.
                    licence = string.Join("|", fields.Select(field => Field<Control>(form, field).Text)) + "|" + Field<CheckBox>(form, "cb_storageModulAvailable").Checked + "|" + Field<CheckBox>(form, "cb_acquisitionBotAvailable").Checked;
                    Field<TextBox>(form, "tb_broadcast").Text = "Server startet um 18:00 neu";
                    Call(form, "btn_broadcast_Click");
                    broadcast = Field<TextBox>(form, "tb_broadcast").Text;
                    // Each button opens a list dialog, answered in turn by Rows(locks) and
                    // Rows(users).
                    Call(form, "btn_showLocks_Click");
                    Call(form, "btn_showUsers_Click");
                    form.Close();
                }, Rows(locks), Rows(users));
            }

            Assert.Equal("Lizenz ungültig|Muster GmbH|||0|0|0|0/0|False|False", licence);
            // Sent (the box is emptied only then); without a licence no client has a seat to get it.
            Assert.Equal("", broadcast);
            Assert.Equal(new[] { "TOUR 42 anna -1 client-a" }, locks);
            Assert.Empty(users);
            Assert.Equal(new[] { "Aktive Sperren: ", "Angemeldete User: " }, m_shown);
        }

        /// <summary>
        /// Returns a dialog handler that copies the first five columns of each row in lv_items,
        /// joined with spaces, and then closes the dialog. Find searches nested controls, and [0]
        /// throws if the list is not there.
        /// </summary>
        private static Action<Form> Rows(List<string> rows)
        {
            return f =>
            {
                foreach (ListViewItem item in ((ListView)f.Controls.Find("lv_items", true)[0]).Items)
                    rows.Add(string.Join(" ", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Take(5).Select(s => s.Text)));
                Close(f);
            };
        }

        [Fact]
        public void SettingsDialogsSaveAndTheServiceReloadsThem()
        {
            // A unique stamp, so the values read back cannot match ones left over from an earlier
            // run.
            string stamp = Guid.NewGuid().ToString("N");
            // Nothing listens on this port, so the licence center becomes unreachable once the
            // service uses this address.
            string unreachable = "net.tcp://127.0.0.1:" + UpdateServer.FreePort() + "/LicenseCenter";
            Run(() =>
            {
                WSControllerForm form = Open();
                // The three dialogs open in order (database, update server, licence server), and
                // each Fill writes its tb_address and presses btn_save.
                Call(form, "btn_db_Click");
                Call(form, "btn_updateServer_Click");
                Call(form, "btn_licenseServer_Click");
                form.Close();
            }, Fill("btn_save", "tb_address", "Data Source=db-" + stamp), Fill("btn_save", "tb_address", "http://update-" + stamp + "/"), Fill("btn_save", "tb_address", unreachable));
            // Mono's channel connects when it is made and the service serves no other connection until
            // its first call: made where it is used.
            using (var client = new LicenseServiceClient(InstalledServer.Address))
            {
                // Waits until the service reports the new connection string and update URL, which
                // shows it reloaded them from the registry.
                Assert.True(LicenseServiceHost.WaitUntil(() => client.Proxy.getConnectionString() == "Data Source=db-" + stamp && client.Proxy.getUpdateUrl() == "http://update-" + stamp + "/"));
                // The licence center's answer, or null when the service can't reach it.
                Func<int?> newLicense = () => { try { return client.Proxy.getNewLicense(); } catch (System.ServiceModel.FaultException) { return null; } };
                Assert.True(LicenseServiceHost.WaitUntil(() => newLicense() == null));

                // Back to the licence center, which answers again (and refuses).
                Run(() => Call(Open(), "btn_licenseServer_Click"), Fill("btn_save", "tb_address", m_server.LicenseCenterAddress));
                // The reachable licence center answers with the NoLicense code instead of a fault.
                Assert.True(LicenseServiceHost.WaitUntil(() => newLicense() == LicenseCenterStandIn.LicenseCenter.NoLicense));
            }
            Assert.Equal("Data Source=db-" + stamp, UpdateServer.GetRegistry("connectionString"));
            // The licence server dialog was opened twice, so its title appears twice.
            Assert.Equal(new[] { "Datenbankverbindung: ", "MivoVan Update-Server: ", "MivoVan Lizenz-Server: ", "MivoVan Lizenz-Server: " }, m_shown);
        }

        [Fact]
        public void OnlineActivationAndLicenceRefreshesShowTheLicenceCentersRefusal()
        {
            // Each dialog is sent once and then cancelled: a refusal leaves it open.
            Func<Action<Form>, Action<Form>> thenCancel = answer => f => { answer(f); Close(f); };
            Run(() =>
            {
                WSControllerForm form = Open();
                Call(form, "btn_onlineActivation_Click");
                Call(form, "btn_refreshLicense_Click");
                Call(form, "btn_changeLic_Click");
                form.Close();
            }, thenCancel(Fill("btn_ok", "tb_licensee", "Neue Transporte GmbH", "tb_password", "geheim")), Ok, thenCancel(Fill("btn_ok")), Ok, thenCancel(Fill("btn_ok")), Ok);

            // The expected messages come from the form's own refusal texts for the two codes, so
            // they are not hard-coded.
            string refused = LicenseCenterForm.GetRefusalText(LicenseCenterStandIn.LicenseCenter.ActivationRefused);
            string noLicence = LicenseCenterForm.GetRefusalText(LicenseCenterStandIn.LicenseCenter.NoLicense);
            Assert.Contains("Die Aktivierung wurde abgelehnt", refused);
            Assert.Contains("liegt keine Lizenz vor", noLicence);
            Assert.Equal(new[] { "Online-Aktivierung: ", "Online-Aktivierung: " + refused, "Lizenz aktualisieren: ", "Lizenz aktualisieren: " + noLicence,
                "Lizenzänderungen online aktualisieren: ", "Lizenzänderungen online aktualisieren: " + noLicence }, m_shown);
            // A refused activation leaves the licensee as it was.
            Assert.Equal("Muster GmbH", UpdateServer.GetRegistry("username"));
        }
    }
}
