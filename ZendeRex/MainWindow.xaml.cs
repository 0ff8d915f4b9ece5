/*
 * Checks the installed server version against a downloaded version lookup and, when the user
 * agrees, runs the server update. CheckForUpdate asks ServerUpdater on a worker thread and enables
 * the update button only when a recommended version came back. A click asks for confirmation and a
 * database root through EnterValidDbRoot, then runs RunUpdate on a worker thread. RunUpdate stops
 * services, downloads, checks the MD5, unzips, backs up and updates the database, then installs
 * the MSI, stopping at the first failing step. All messages pass through Log, and m_busy blocks
 * closing while the update runs.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;

namespace ZendeRex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Caption of every message box this window shows.
        /// </summary>
        public const string MsgTitle = "MivoVan-Serverupdate";

        private readonly ServerUpdater m_serverUpdater = new ServerUpdater();
        private readonly Logger m_logger = new Logger();
        /// <summary>
        /// Written through the out parameter of DownloadServerVersionLookup on the worker thread;
        /// read after a successful update to decide whether to check again.
        /// </summary>
        private bool m_moreUpdates;
        /// <summary>
        /// True only while RunUpdate runs; OnClosing reads it.
        /// </summary>
        private bool m_busy;

        public MainWindow()
        {
            InitializeComponent();
            // The append flag is passed on, so ServerUpdater can continue the current text box
            // line instead of starting a new one.
            m_serverUpdater.LogMsgEvent += (sender, msg, append) => Log(msg, append);
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            await CheckForUpdate();
        }

        /// <summary>
        /// reads the installed version and the next update from the version lookup
        /// </summary>
        private async Task CheckForUpdate()
        {
            // Disabled first, so no update can start from a stale version while the check runs,
            // including the check repeated after an update.
            btn_update.IsEnabled = false;
            Version installed = null;
            Version recommended = null;
            await Task.Run(() =>
            {
                installed = m_serverUpdater.GetInstalledServerVersion();
                // The lookup runs only when an installed version was found; with none, both fields
                // show "-" and nothing is logged.
                if (installed != null)
                    recommended = m_serverUpdater.DownloadServerVersionLookup(out m_moreUpdates);
            });
            tb_installed.Text = installed == null ? "-" : installed.ToString();
            tb_recommended.Text = recommended == null ? "-" : recommended.ToString();
            if (recommended != null)
            {
                btn_update.IsEnabled = true;
                Log("Update auf Version " + recommended.ToString() + " verfügbar.");
            }
            else if (installed != null)
            {
                Log("Kein Update verfügbar.");
            }
        }

        private async void btn_update_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("Der MivoVan-Server wird auf Version " + tb_recommended.Text + " aktualisiert." + Environment.NewLine +
                "Dienste und Servermanager werden dafür beendet. Fortfahren?", MsgTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;

            EnterValidDbRoot dbRoot = new EnterValidDbRoot(m_serverUpdater);
            dbRoot.Owner = this;
            if (dbRoot.ShowDialog() != true)
                return;

            // Both buttons are disabled and m_busy is set before the worker starts, so no close
            // path works during the update; btn_update stays disabled until a later CheckForUpdate
            // enables it.
            btn_update.IsEnabled = false;
            btn_close.IsEnabled = false;
            m_busy = true;
            // The await resumes on the UI thread, which the button changes after it need.
            bool success = await Task.Run(() => RunUpdate());
            m_busy = false;
            btn_close.IsEnabled = true;

            if (!success)
            {
                MessageBox.Show("Die Aktualisierung ist fehlgeschlagen." + Environment.NewLine +
                    "Details stehen im Protokoll.", MsgTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (m_moreUpdates)
            {
                MessageBox.Show("Die Aktualisierung war erfolgreich. Es sind weitere Updates verfügbar.", MsgTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                // Re-reads the installed version, so the button is enabled for the next update
                // step.
                await CheckForUpdate();
            }
            else
            {
                MessageBox.Show("Die Aktualisierung war erfolgreich.", MsgTitle, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// the update steps in their order, off the UI thread
        /// </summary>
        private bool RunUpdate()
        {
            // An exception from any step is logged with its text and becomes false, so the caller
            // shows the same failure box.
            try
            {
                Log("Dienste und Servermanager werden beendet.");
                m_serverUpdater.KillEmAll();

                Log("Neue Serverversion wird heruntergeladen.");
                bool md5Valid;
                // A failed download returns without a message of its own from this method.
                if (!m_serverUpdater.DownloadRecommendedVersion(out md5Valid))
                    return false;
                if (!md5Valid)
                {
                    Log("Die MD5-Checksumme der heruntergeladenen Datei ist ungültig.");
                    return false;
                }

                Log("Neue Serverversion wird entpackt.");
                if (!m_serverUpdater.UnzipRecommendedVersion())
                    return false;

                Log("Datenbank wird gesichert");
                // The backup follows the unzip and comes before UpdateDB, so the database is
                // copied before it changes.
                if (!m_serverUpdater.BackupDB())
                    return false;
                Log("Datenbanksicherung: " + m_serverUpdater.BackupFile);

                Log("Datenbank wird aktualisiert.");
                if (!m_serverUpdater.UpdateDB())
                    return false;

                Log("Server wird installiert.");
                if (!m_serverUpdater.InstallMsi())
                {
                    Log("Die Installation des Servers ist fehlgeschlagen.");
                    return false;
                }
                Log("Aktualisierung abgeschlossen.");
                return true;
            }
            catch (Exception x)
            {
                Log("Fehler bei der Aktualisierung." + x.ToString());
                return false;
            }
        }

        /// <summary>
        /// Called from worker threads too. The log file is written at once on the calling thread,
        /// while the text box change is queued to the UI thread.
        /// </summary>
        private void Log(string msg, bool append = false)
        {
            // Appended pieces go to the text box only, never to the log file.
            if (!append)
                m_logger.writeLine(msg);
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // A newline goes only before a new entry, and only when the box is not empty.
                // Log("A"), Log("B", true), Log("C") shows "AB" on one line and "C" on the next.
                if (!append && tb_log.Text.Length > 0)
                    tb_log.AppendText(Environment.NewLine);
                tb_log.AppendText(msg);
                tb_log.ScrollToEnd();
            }));
        }

        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // no closing while an update runs
            e.Cancel = m_busy;
            base.OnClosing(e);
        }
    }
}
