/*
 * Walks an operator through preparing a SQL Server for the application: connect as sa, enable CLR,
 * create and fill the "mneodb" and "geo" databases, and open firewall ports. Each step is handed
 * to the Functions helper, and a hidden check-mark picture is shown when it succeeds. The
 * connection string builder is filled once by the connection test and reused by every later step.
 * That is why the step controls start disabled and are only enabled after a successful test.
 * Database restores run on BackgroundWorkers so the window stays responsive, and closing is
 * refused while either worker runs.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace SetupMivoVanDB
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Prefills the connection fields from the values held by Functions and wires the worker
        /// handlers once, so every later RunWorkerAsync call reuses them.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            tb_SQLServerIp.Text = Functions.SQLServerIP;
            tb_SQLInstance.Text = Functions.SQLServerInstance;
            tb_sa_Pwd.Text = Functions.saPWD;
            // The step controls stay locked until btn_testSQLConnection_Click succeeds, because
            // the shared builder holds no credentials before then.
            this.changeEnableState(false);

            this.m_restoreMNeoDbWorker.DoWork += new DoWorkEventHandler(this.m_restoreMNeoDbWorker_DoWork);
            this.m_restoreMNeoDbWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.m_restoreMNeoDbWorker_RunWorkerCompleted);

            this.m_restoreGeoDbWorker.DoWork += new DoWorkEventHandler(this.m_restoreGeoDbWorker_DoWork);
            this.m_restoreGeoDbWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.m_restoreGeoDbWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// Each database has its own worker, and each worker's IsBusy both blocks a second start of
        /// the same restore and blocks closing the form.
        /// </summary>
        private BackgroundWorker m_restoreMNeoDbWorker = new BackgroundWorker();
        private BackgroundWorker m_restoreGeoDbWorker = new BackgroundWorker();


        private void Form1_Load(object sender, EventArgs e)
        {
            this.ActiveControl = tb_SQLInstance;

        }         

        /// <summary>
        /// Closing through btn_close, which calls Close, and through the window frame both come
        /// here. If a restore is running, the close is cancelled. Otherwise the user must confirm,
        /// and No is the default button.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_restoreMNeoDbWorker.IsBusy || m_restoreGeoDbWorker.IsBusy)
            {
                e.Cancel = true;
                MessageBox.Show("Bitte warten Sie bis die der aktuelle Vorgang abgeschlossen ist.", "MivoVan Datenbank-Setup", MessageBoxButtons.OK, MessageBoxIcon.Error);

            }
            else
            {
                if (MessageBox.Show("Sind Sie sicher, dass Sie das MivoVan Datenbank-Setup beenden möchten?", "MivoVan Datenbank-Setup", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    e.Cancel = false;
                }
                else
                {
                    e.Cancel = true;
                }    
            }

        }
             
        
        

        /// <summary>
        /// Toggles every step control of both database groups and the CLR button together. Buttons
        /// use Enabled and path boxes use ReadOnly inverted. The connection fields, the test
        /// button, the firewall button and the close button are not touched.
        /// </summary>
        private void changeEnableState(Boolean enabled)
        {
            this.btn_enableClr.Enabled = enabled;
            
            this.btn_createMneoDb.Enabled = enabled;
            this.btn_initializeMneoDb.Enabled = enabled;
            this.btn_mneoDbMdfPath.Enabled = enabled;
            this.btn_mneoDbLdfPath.Enabled = enabled;
            this.tb_mneoDbMdfPath.ReadOnly = !enabled;
            this.tb_mneoDbLdfPath.ReadOnly = !enabled;

            this.btn_createGeoDb.Enabled = enabled;
            this.btn_initializeGeoDb.Enabled = enabled;
            this.btn_geoDbMdfPath.Enabled = enabled;
            this.btn_geoDbLdfPath.Enabled = enabled;
            this.tb_geoDbMdfPath.ReadOnly = !enabled;
            this.tb_geoDbLdfPath.ReadOnly = !enabled;

        
        }

        private void btn_testSQLConnection_Click(object sender, EventArgs e)
        {
            this.builder.DataSource = this.tb_SQLServerIp.Text + "\\" + this.tb_SQLInstance.Text;
            this.builder.InitialCatalog = "master";
            this.builder.UserID = "sa";
            this.builder.Password = this.tb_sa_Pwd.Text;
            Exception ex;
            // ex is only read on the failure branch, where its message is appended to the dialog
            // text.
            bool success = Functions.ConnectionOK(this.builder.ToString(), out ex);
            if (!success)
            {
                MessageBox.Show("Die Verbindung zur Datenbank konnte nicht hergestellt werden." + Environment.NewLine + 
                    "Bitte überprüfen Sie die Verbindungseinstellungen." + Environment.NewLine + Environment.NewLine + ex.Message, 
                    "Überprüfung der Verbindung zur Datenbank", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {

                // All four path boxes start at the data path reported by the server, and the
                // browse buttons can change each one separately.
                String datapath = Functions.GetSqlExpressDataPath(this.builder.ToString());
                this.tb_geoDbMdfPath.Text = 
                this.tb_geoDbLdfPath.Text = 
                this.tb_mneoDbMdfPath.Text = 
                this.tb_mneoDbLdfPath.Text = datapath;
                this.changeEnableState(true);
                this.pb_connectionCheck.Visible = true;
                this.tb_sa_Pwd.ReadOnly = true;
                this.tb_SQLInstance.ReadOnly = true;
                this.tb_SQLServerIp.ReadOnly = true;
                // After a successful test the connection cannot be retested or edited for the rest
                // of the session.
                this.btn_testSQLConnection.Enabled = false;
            }
        }

        /// <summary>
        /// The four browse handlers differ only in their text box. The dialog opens at the current
        /// text, and the box is replaced only on OK, so Cancel keeps the old path.
        /// </summary>
        private void btn_mneoDbMdfPath_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog folderBrowserDialog1 = new FolderBrowserDialog();
            folderBrowserDialog1.SelectedPath = this.tb_mneoDbMdfPath.Text;
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                this.tb_mneoDbMdfPath.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        private void btn_mneoDbLdfPath_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog folderBrowserDialog1 = new FolderBrowserDialog();
            folderBrowserDialog1.SelectedPath = this.tb_mneoDbLdfPath.Text;
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                this.tb_mneoDbLdfPath.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        private void btn_geoDbMdfPath_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog folderBrowserDialog1 = new FolderBrowserDialog();
            folderBrowserDialog1.SelectedPath = this.tb_geoDbMdfPath.Text;
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                this.tb_geoDbMdfPath.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        private void btn_geoDbLdfPath_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog folderBrowserDialog1 = new FolderBrowserDialog();
            folderBrowserDialog1.SelectedPath = this.tb_geoDbLdfPath.Text;
            if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
            {
                this.tb_geoDbLdfPath.Text = folderBrowserDialog1.SelectedPath;
            }
        }

        private void btn_close_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The check mark appears only when EnableCLR returns true. A false result shows no message
        /// here.
        /// </summary>
        private void btn_enableClr_Click(object sender, EventArgs e)
        {
            if (Functions.EnableCLR(builder.ToString()))
            {
                this.pb_enableClr.Visible = true;
            }
        }

        /// <summary>
        /// Both folder paths go through CorrectPath before CreateDB. On failure, the error text
        /// from the out parameter is shown. This button stays enabled after success.
        /// </summary>
        private void btn_createMneoDb_Click(object sender, EventArgs e)
        {
            String error = String.Empty;
            if (Functions.CreateDB("mneodb", Functions.CorrectPath(this.tb_mneoDbMdfPath.Text), Functions.CorrectPath(this.tb_mneoDbLdfPath.Text), this.builder.ToString(), out error))
            {
                this.pb_createMneoDb.Visible = true;
            }
            else
            {
                MessageBox.Show("Fehler beim Anlegen der Datenbank." + Environment.NewLine + Environment.NewLine + error, "Fehler beim Anlegen der Datenbank.", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Paths and the connection string are read here on the UI thread and packed as [mdf, ldf,
        /// connection], because DoWork runs on a pool thread and must not touch controls. Disabling
        /// the step controls keeps other steps from running alongside the restore.
        /// </summary>
        private void btn_initializeMneoDb_Click(object sender, EventArgs e)
        {
            if (!m_restoreMNeoDbWorker.IsBusy)
            {
                this.pb_initilizeDBRunning.Visible = true;
                this.changeEnableState(false);
                this.m_restoreMNeoDbWorker.RunWorkerAsync(new object[] { 
                    this.tb_mneoDbMdfPath.Text,
                    this.tb_mneoDbLdfPath.Text,
                    this.builder.ToString()});  
            }
        }

        /// <summary>
        /// Unpacks the arguments in the order btn_initializeMneoDb_Click packed them. Returns
        /// object[] { success, error } for the completion handler.
        /// </summary>
        void m_restoreMNeoDbWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            String error = String.Empty;
            object[] args = e.Argument as object[];
            bool success = Functions.RestoreDBDump("mneodb", Functions.CorrectPath(args[0] as string), Functions.CorrectPath(args[1] as string), args[2] as string, out error);

            e.Result = new object[] {success, error};
        }
        /// <summary>
        /// Runs on the UI thread and re-enables the controls whatever the outcome. If DoWork threw,
        /// e.Error is set and Result is not read, so no message box appears for that case.
        /// </summary>
        private void m_restoreMNeoDbWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.pb_initilizeDBRunning.Visible = false;
            this.changeEnableState(true);
            
            if (!(e.Cancelled || e.Error != null))
            {
                bool done = (bool)((object[])e.Result)[0];
                String error = (String)((object[])e.Result)[1];
                
                if (done)
                {
                    pb__initializeMneoDb.Visible = true;
                }
                else
                {
                    MessageBox.Show("Fehler beim Befüllen der Datenbank." + Environment.NewLine + Environment.NewLine + error, "Fehler beim Befüllen der Datenbank.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            
                
            }
        }

        /// <summary>
        /// Mirrors the mneodb creation, but disables its own button after success. It stays
        /// disabled until changeEnableState(true) runs again, for example when a restore finishes.
        /// </summary>
        private void btn_createGeoDb_Click(object sender, EventArgs e)
        {
            String error = String.Empty;
            if (Functions.CreateDB("geo", Functions.CorrectPath(this.tb_geoDbMdfPath.Text), Functions.CorrectPath(this.tb_geoDbLdfPath.Text), this.builder.ToString(), out error))
            {
                this.pb_createGeoDb.Visible = true;
                this.btn_createGeoDb.Enabled = false;
            }
            else
            {
                MessageBox.Show("Fehler beim Anlegen der Datenbank." + Environment.NewLine + Environment.NewLine + error, "Fehler beim Anlegen der Datenbank.", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Same flow as btn_initializeMneoDb_Click, using the geo path boxes and the geo worker.
        /// </summary>
        private void btn_initializeGeoDb_Click(object sender, EventArgs e)
        {
            if (!m_restoreGeoDbWorker.IsBusy)
            {
                this.pb_initilizeDBRunning.Visible = true;
                this.changeEnableState(false);
                this.m_restoreGeoDbWorker.RunWorkerAsync(new object[] {
                    this.tb_geoDbMdfPath.Text,
                    this.tb_geoDbLdfPath.Text,
                    this.builder.ToString()});    
            }
        }
        /// <summary>
        /// Same handling as the mneodb completion handler, but it shows the geo check mark.
        /// </summary>
        private void m_restoreGeoDbWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.pb_initilizeDBRunning.Visible = false;
            this.changeEnableState(true);

            if (!(e.Cancelled || e.Error != null))
            {
                bool done = (bool)((object[])e.Result)[0];
                String error = (String)((object[])e.Result)[1];

                if (done)
                {
                    pb_initializeGeoDb.Visible = true;
                }
                else
                {
                    MessageBox.Show("Fehler beim Befüllen der Datenbank." + Environment.NewLine + Environment.NewLine + error, "Fehler beim Befüllen der Datenbank.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }


            }   
        }

        /// <summary>
        /// Same as the mneodb DoWork, except that it passes "geo" as the database name to
        /// RestoreDBDump.
        /// </summary>
        void m_restoreGeoDbWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            String error = String.Empty;
            object[] args = e.Argument as object[];
            bool success = Functions.RestoreDBDump("geo", Functions.CorrectPath(args[0] as string), Functions.CorrectPath(args[1] as string), args[2] as string, out error);

            e.Result = new object[] { success, error };
        }

        /// <summary>
        /// Uses neither the builder nor the connection test, and changeEnableState never touches
        /// its button. So this step can run at any time, independent of the others.
        /// </summary>
        private void btn_openFirewall_Click(object sender, EventArgs e)
        {
            String error = String.Empty;
            if (Functions.OpenFirewallPorts(out error))
            {
                this.pb_openFirewall.Visible = true;
            }
            else {
                MessageBox.Show("Fehler beim Öffnen der Firewall-Ports." + Environment.NewLine + Environment.NewLine + error, "Fehler beim Öffnen der Firewall-Ports", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
