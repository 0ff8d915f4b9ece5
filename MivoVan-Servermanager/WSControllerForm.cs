/*
 * A Windows Forms manager for two Windows services, a license service and an optional update
 * service, run through two ServiceController instances. The constructor picks the registry path
 * that fits the process bitness, puts the installed version in the title, enables the backup-plan
 * buttons and loads the About text. The Load handler finds the service names and closes the form
 * when the license service is absent. While the service runs, getConfig fills the license tab
 * through a duplex client whose callback object is this form. Button handlers start, stop or pause
 * a service and then call SetButtonStatus, which can block until a pending state settles. Other
 * handlers open settings dialogs, under impersonation for non-administrators, run a backup helper,
 * broadcast messages and copy registry settings to and from an XML file.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.Drawing;
using System.IO;
using System.ServiceModel;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Security.Principal;
using SystemTrayExample;
using QuaraVia;
using QuaraVia.ServiceReference1;

/// <summary>
/// The form implements the callback contract so that each MivoVanLicenseServiceClient can take it
/// as its InstanceContext; the stub methods in the callback region satisfy that contract.
/// </summary>
public class WSControllerForm : Form, MivoVanLicenseServiceCallback
{

	/// <summary>
	/// Controls the license service. Load sets ServiceName, and the status checks and button
	/// handlers use it only after that.
	/// </summary>
	private ServiceController WSController;
	private Button ButtonStart;
	private Button ButtonStop;
	private Button ButtonPause;
    private Label label2;
    private TextBox tb_clientLicenses;
    private TextBox tb_user;
    private Label label3;
    private TextBox tb_currentClients;
    private Label label4;
    private Button btn_db;
    private Button btn_refresh;
    private TextBox tb_expiration;
    private Label label5;
    private TextBox tb_features;
    private Label label6;
    private Button btn_showLocks;
    private Button btn_updateServer;
    private Button btn_broadcast;
    private TextBox tb_broadcast;
    private GroupBox groupBox4;
    private TabControl tabControl1;
    private TabPage tabPage1;
    private TabPage tabPage2;
    private TabPage tabPage3;
    private TabPage tabPage4;
    private GroupBox groupBox1;
    private TabPage tp_mySqlBackup;
    private Button btn_createTask;
    private Button btn_deleteTask;
    private Button btn_editBackupTask;
    /// <summary>
    /// The one helper shared by CheckForTask and the create, edit and delete handlers, so every one
    /// of them sees the same backup task.
    /// </summary>
    private MNeoBackupHelper m_backupHelper = new MNeoBackupHelper();
    private System.ComponentModel.Container components;
    private TabPage tabPage6;
    private TextBox tb_about;
    private GroupBox groupBox3;
    private Button btn_updateServiceStart;
    private Button btn_updateServiceRestart;
    private Button btn_updateServiceStop;
    private GroupBox groupBox2;
    /// <summary>
    /// Controls the update service. ServiceName stays empty when Load does not find the service,
    /// and SetButtonStatus then disables all three update buttons.
    /// </summary>
    private ServiceController updateServiceController;

    public static string ErrorMessage = "";
    /// <summary>
    /// The 32-bit default; the constructor changes it for a 64-bit process before any registry read
    /// that uses it.
    /// </summary>
    private string m_registryPathLicenseServer = "Software\\MivoVanLicenseService";
    /// <summary>
    /// Stays null when the value is missing, is not a string or does not parse, and the title then
    /// shows no version.
    /// </summary>
    private Version m_installedServerVersion = null;
    private Label lb_keyIsValid;
    private Button btn_licenseServer;
    private Button btn_onlineActivation;
    private TabPage tabPage5;
    private GroupBox groupBox5;
    private Button btn_refreshLicense;
    private MenuStrip menuStrip1;
    private ToolStripMenuItem dateiToolStripMenuItem;
    private ToolStripMenuItem einstellungenImportierenToolStripMenuItem;
    private ToolStripMenuItem einstellungenExportierenToolStripMenuItem;
    /// <summary>
    /// One dialog is kept for every export; the handler sets FileName anew before each ShowDialog.
    /// </summary>
    private SaveFileDialog m_exportRegistry = new SaveFileDialog()
    {
        InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
        Filter = "XML-Dateien (*.xml)|*.xml|Alle Dateien (*.*)|*.*"
    };
    private ToolStripSeparator toolStripSeparator1;
    private ToolStripMenuItem servermanagerBeendenToolStripMenuItem;
    private GroupBox groupBox6;
    private Button btn_showUsers;
    /// <summary>
    /// One dialog is kept for every import, so it keeps the last chosen folder and file between
    /// uses.
    /// </summary>
    private OpenFileDialog m_importRegistry = new OpenFileDialog()
    {
        InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
        Filter = "XML-Dateien (*.xml)|*.xml|Alle Dateien (*.*)|*.*"
    };
    private CheckBox cb_storageModulAvailable;
    private Label label1;
    private TextBox tb_maxCompanies;
    private CheckBox cb_acquisitionBotAvailable;
    private Label label7;
    private TextBox tb_bingMaps;
    private Button btn_changeLic;

    public WSControllerForm()
	{
        // A pointer size of 8 bytes means a 64-bit process, which reads the Wow6432Node branch;
        // the same check is made in GetRegistryValue and WriteRegistryValue. This has to happen
        // before GetInstalledServerVersion reads the key.
        if (IntPtr.Size == 8)
        {
            m_registryPathLicenseServer = "Software\\Wow6432Node\\MivoVanLicenseService";
        }

		// The controls are created here, and CheckForTask and loadAbout below set their
		// properties, so this call has to come first.
		InitializeComponent();

		ShowInTaskbar = true;

        // Aktuelle Version der installierten Software ermitteln
        GetInstalledServerVersion();
        // The title gets the version only when the registry held a parsable string, for example
        // "MivoVan-Servermanager (5.2.1)".
        if (m_installedServerVersion != null)
        {
            this.Text = this.Text + " (" + m_installedServerVersion.ToString() + ")";
        }

        // Enables either the create button or the edit and delete pair, according to whether the
        // helper finds a backup task now.
        CheckForTask();
        loadAbout();
    }

    /// <summary>
    /// Fills the About tab from about.txt in the application folder. Any failure, such as a missing
    /// file, is only written to the console and leaves the box empty.
    /// </summary>
    private void loadAbout()
    {
        try
        {
            using (TextReader sr = System.IO.File.OpenText(Path.Combine(Application.StartupPath, "about.txt")))
            {
                tb_about.Text = sr.ReadToEnd();
                sr.Close();
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e.ToString());
        }
    }

    /// <summary>
    /// Keeps the backup buttons consistent: with no task only "create" is enabled, and with a task
    /// only "edit" and "delete" are. Each backup handler calls this again after it acts.
    /// </summary>
    private void CheckForTask()
    {
        if (m_backupHelper.GetMivoVanBackupTask() == null)
        {
            this.btn_editBackupTask.Enabled = false;
            this.btn_createTask.Enabled = true;
            this.btn_deleteTask.Enabled = false;
        }
        else
        {
            this.btn_editBackupTask.Enabled = true;
            this.btn_createTask.Enabled = false;
            this.btn_deleteTask.Enabled = true;
        }
    }

	/**
	 * Clean up any resources being used.
	 */
	protected override void Dispose(bool disposing)
	{
		// Only a call from Dispose() releases the designer container; a call from the finalizer
		// (disposing false) leaves managed components alone.
		if (disposing)
		{
      if (components != null)
      {
        components.Dispose();
      }
		}
		base.Dispose(disposing);
	}
#region Windows Form Designer generated code
	/**
	 * This method is required for Windows Form designer support.
	 * Do not change the method contents inside the source code editor. The Forms designer might
	 * not be able to load this method if it was changed manually.
	 */
	private void InitializeComponent()
	{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WSControllerForm));
            this.WSController = new System.ServiceProcess.ServiceController();
            this.label2 = new System.Windows.Forms.Label();
            this.tb_clientLicenses = new System.Windows.Forms.TextBox();
            this.tb_user = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tb_currentClients = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.tb_expiration = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.tb_features = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.btn_broadcast = new System.Windows.Forms.Button();
            this.tb_broadcast = new System.Windows.Forms.TextBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.btn_updateServiceStart = new System.Windows.Forms.Button();
            this.btn_updateServiceRestart = new System.Windows.Forms.Button();
            this.btn_updateServiceStop = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.ButtonStart = new System.Windows.Forms.Button();
            this.ButtonStop = new System.Windows.Forms.Button();
            this.ButtonPause = new System.Windows.Forms.Button();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.btn_licenseServer = new System.Windows.Forms.Button();
            this.btn_updateServer = new System.Windows.Forms.Button();
            this.btn_db = new System.Windows.Forms.Button();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.label7 = new System.Windows.Forms.Label();
            this.tb_bingMaps = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tb_maxCompanies = new System.Windows.Forms.TextBox();
            this.cb_acquisitionBotAvailable = new System.Windows.Forms.CheckBox();
            this.cb_storageModulAvailable = new System.Windows.Forms.CheckBox();
            this.btn_onlineActivation = new System.Windows.Forms.Button();
            this.lb_keyIsValid = new System.Windows.Forms.Label();
            this.btn_refresh = new System.Windows.Forms.Button();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.btn_changeLic = new System.Windows.Forms.Button();
            this.btn_refreshLicense = new System.Windows.Forms.Button();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.btn_showUsers = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btn_showLocks = new System.Windows.Forms.Button();
            this.tp_mySqlBackup = new System.Windows.Forms.TabPage();
            this.btn_deleteTask = new System.Windows.Forms.Button();
            this.btn_editBackupTask = new System.Windows.Forms.Button();
            this.btn_createTask = new System.Windows.Forms.Button();
            this.tabPage6 = new System.Windows.Forms.TabPage();
            this.tb_about = new System.Windows.Forms.TextBox();
            this.updateServiceController = new System.ServiceProcess.ServiceController();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.dateiToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.einstellungenImportierenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.einstellungenExportierenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.servermanagerBeendenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupBox4.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.tabPage5.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tp_mySqlBackup.SuspendLayout();
            this.tabPage6.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 96);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(78, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Client-Lizenzen";
            // 
            // tb_clientLicenses
            // 
            this.tb_clientLicenses.BackColor = System.Drawing.Color.White;
            this.tb_clientLicenses.Location = new System.Drawing.Point(93, 93);
            this.tb_clientLicenses.Name = "tb_clientLicenses";
            this.tb_clientLicenses.ReadOnly = true;
            this.tb_clientLicenses.Size = new System.Drawing.Size(52, 20);
            this.tb_clientLicenses.TabIndex = 6;
            this.tb_clientLicenses.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // tb_user
            // 
            this.tb_user.BackColor = System.Drawing.Color.White;
            this.tb_user.Location = new System.Drawing.Point(93, 15);
            this.tb_user.Name = "tb_user";
            this.tb_user.ReadOnly = true;
            this.tb_user.Size = new System.Drawing.Size(275, 20);
            this.tb_user.TabIndex = 8;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(10, 18);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(72, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Lizenznehmer";
            // 
            // tb_currentClients
            // 
            this.tb_currentClients.BackColor = System.Drawing.Color.White;
            this.tb_currentClients.Location = new System.Drawing.Point(286, 93);
            this.tb_currentClients.Name = "tb_currentClients";
            this.tb_currentClients.ReadOnly = true;
            this.tb_currentClients.Size = new System.Drawing.Size(52, 20);
            this.tb_currentClients.TabIndex = 11;
            this.tb_currentClients.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(184, 96);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(96, 13);
            this.label4.TabIndex = 10;
            this.label4.Text = "Clients angemeldet";
            // 
            // tb_expiration
            // 
            this.tb_expiration.BackColor = System.Drawing.Color.White;
            this.tb_expiration.Location = new System.Drawing.Point(93, 41);
            this.tb_expiration.Name = "tb_expiration";
            this.tb_expiration.ReadOnly = true;
            this.tb_expiration.Size = new System.Drawing.Size(275, 20);
            this.tb_expiration.TabIndex = 17;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(10, 44);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(50, 13);
            this.label5.TabIndex = 16;
            this.label5.Text = "Gültig bis";
            // 
            // tb_features
            // 
            this.tb_features.BackColor = System.Drawing.Color.White;
            this.tb_features.Location = new System.Drawing.Point(93, 67);
            this.tb_features.Name = "tb_features";
            this.tb_features.ReadOnly = true;
            this.tb_features.Size = new System.Drawing.Size(117, 20);
            this.tb_features.TabIndex = 19;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(10, 70);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(48, 13);
            this.label6.TabIndex = 18;
            this.label6.Text = "Features";
            // 
            // btn_broadcast
            // 
            this.btn_broadcast.Location = new System.Drawing.Point(286, 18);
            this.btn_broadcast.Name = "btn_broadcast";
            this.btn_broadcast.Size = new System.Drawing.Size(83, 20);
            this.btn_broadcast.TabIndex = 23;
            this.btn_broadcast.Text = "Senden";
            this.btn_broadcast.UseVisualStyleBackColor = true;
            this.btn_broadcast.Click += new System.EventHandler(this.btn_broadcast_Click);
            // 
            // tb_broadcast
            // 
            this.tb_broadcast.Location = new System.Drawing.Point(6, 18);
            this.tb_broadcast.Name = "tb_broadcast";
            this.tb_broadcast.Size = new System.Drawing.Size(274, 20);
            this.tb_broadcast.TabIndex = 24;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.btn_broadcast);
            this.groupBox4.Controls.Add(this.tb_broadcast);
            this.groupBox4.Location = new System.Drawing.Point(3, 7);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(375, 49);
            this.groupBox4.TabIndex = 28;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Message Broadcast";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage5);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Controls.Add(this.tp_mySqlBackup);
            this.tabControl1.Controls.Add(this.tabPage6);
            this.tabControl1.Location = new System.Drawing.Point(5, 25);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(389, 204);
            this.tabControl1.TabIndex = 29;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.groupBox3);
            this.tabPage1.Controls.Add(this.groupBox2);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(381, 178);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Dienste";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.btn_updateServiceStart);
            this.groupBox3.Controls.Add(this.btn_updateServiceRestart);
            this.groupBox3.Controls.Add(this.btn_updateServiceStop);
            this.groupBox3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox3.Location = new System.Drawing.Point(195, 10);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(180, 149);
            this.groupBox3.TabIndex = 6;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Update-Dienst";
            // 
            // btn_updateServiceStart
            // 
            this.btn_updateServiceStart.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_updateServiceStart.Image = global::QuaraVia.Properties.Resources.play_24;
            this.btn_updateServiceStart.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_updateServiceStart.Location = new System.Drawing.Point(10, 23);
            this.btn_updateServiceStart.Name = "btn_updateServiceStart";
            this.btn_updateServiceStart.Size = new System.Drawing.Size(160, 34);
            this.btn_updateServiceStart.TabIndex = 1;
            this.btn_updateServiceStart.Text = "Dienst starten";
            this.btn_updateServiceStart.Click += new System.EventHandler(this.btn_updateServiceStart_Click);
            // 
            // btn_updateServiceRestart
            // 
            this.btn_updateServiceRestart.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_updateServiceRestart.Image = global::QuaraVia.Properties.Resources.refresh_24;
            this.btn_updateServiceRestart.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_updateServiceRestart.Location = new System.Drawing.Point(10, 103);
            this.btn_updateServiceRestart.Name = "btn_updateServiceRestart";
            this.btn_updateServiceRestart.Size = new System.Drawing.Size(160, 34);
            this.btn_updateServiceRestart.TabIndex = 4;
            this.btn_updateServiceRestart.Text = "Dienst neu starten";
            this.btn_updateServiceRestart.Click += new System.EventHandler(this.btn_updateServiceRestart_Click);
            // 
            // btn_updateServiceStop
            // 
            this.btn_updateServiceStop.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_updateServiceStop.Image = global::QuaraVia.Properties.Resources.cross_24;
            this.btn_updateServiceStop.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_updateServiceStop.Location = new System.Drawing.Point(10, 63);
            this.btn_updateServiceStop.Name = "btn_updateServiceStop";
            this.btn_updateServiceStop.Size = new System.Drawing.Size(160, 34);
            this.btn_updateServiceStop.TabIndex = 2;
            this.btn_updateServiceStop.Text = "Dienst stoppen";
            this.btn_updateServiceStop.Click += new System.EventHandler(this.btn_updateServiceStop_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.ButtonStart);
            this.groupBox2.Controls.Add(this.ButtonStop);
            this.groupBox2.Controls.Add(this.ButtonPause);
            this.groupBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox2.Location = new System.Drawing.Point(6, 10);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(180, 149);
            this.groupBox2.TabIndex = 5;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Server-Dienst";
            // 
            // ButtonStart
            // 
            this.ButtonStart.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonStart.Image = global::QuaraVia.Properties.Resources.play_24;
            this.ButtonStart.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ButtonStart.Location = new System.Drawing.Point(10, 23);
            this.ButtonStart.Name = "ButtonStart";
            this.ButtonStart.Size = new System.Drawing.Size(160, 34);
            this.ButtonStart.TabIndex = 1;
            this.ButtonStart.Text = "Dienst starten";
            this.ButtonStart.Click += new System.EventHandler(this.ButtonStart_Click);
            // 
            // ButtonStop
            // 
            this.ButtonStop.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonStop.Image = global::QuaraVia.Properties.Resources.cross_24;
            this.ButtonStop.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ButtonStop.Location = new System.Drawing.Point(10, 63);
            this.ButtonStop.Name = "ButtonStop";
            this.ButtonStop.Size = new System.Drawing.Size(160, 34);
            this.ButtonStop.TabIndex = 2;
            this.ButtonStop.Text = "Dienst stoppen";
            this.ButtonStop.Click += new System.EventHandler(this.ButtonStop_Click);
            // 
            // ButtonPause
            // 
            this.ButtonPause.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ButtonPause.Image = global::QuaraVia.Properties.Resources.pause_24;
            this.ButtonPause.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ButtonPause.Location = new System.Drawing.Point(10, 103);
            this.ButtonPause.Name = "ButtonPause";
            this.ButtonPause.Size = new System.Drawing.Size(160, 34);
            this.ButtonPause.TabIndex = 3;
            this.ButtonPause.Text = "Dienst pausieren";
            this.ButtonPause.Click += new System.EventHandler(this.ButtonPause_Click);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.btn_licenseServer);
            this.tabPage2.Controls.Add(this.btn_updateServer);
            this.tabPage2.Controls.Add(this.btn_db);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(381, 178);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Einstellungen";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // btn_licenseServer
            // 
            this.btn_licenseServer.Image = global::QuaraVia.Properties.Resources.primary_key_24;
            this.btn_licenseServer.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_licenseServer.Location = new System.Drawing.Point(9, 120);
            this.btn_licenseServer.Name = "btn_licenseServer";
            this.btn_licenseServer.Size = new System.Drawing.Size(366, 50);
            this.btn_licenseServer.TabIndex = 23;
            this.btn_licenseServer.Text = "MivoVan Lizenz-Server";
            this.btn_licenseServer.UseVisualStyleBackColor = true;
            this.btn_licenseServer.Click += new System.EventHandler(this.btn_licenseServer_Click);
            // 
            // btn_updateServer
            // 
            this.btn_updateServer.Image = global::QuaraVia.Properties.Resources.software_ok_24;
            this.btn_updateServer.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_updateServer.Location = new System.Drawing.Point(9, 64);
            this.btn_updateServer.Name = "btn_updateServer";
            this.btn_updateServer.Size = new System.Drawing.Size(366, 50);
            this.btn_updateServer.TabIndex = 22;
            this.btn_updateServer.Text = "MivoVan Update-Server";
            this.btn_updateServer.UseVisualStyleBackColor = true;
            this.btn_updateServer.Click += new System.EventHandler(this.btn_updateServer_Click);
            // 
            // btn_db
            // 
            this.btn_db.Image = global::QuaraVia.Properties.Resources.mysql_24;
            this.btn_db.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_db.Location = new System.Drawing.Point(9, 8);
            this.btn_db.Name = "btn_db";
            this.btn_db.Size = new System.Drawing.Size(366, 50);
            this.btn_db.TabIndex = 14;
            this.btn_db.Text = "Datenbankverbindung";
            this.btn_db.UseVisualStyleBackColor = true;
            this.btn_db.Click += new System.EventHandler(this.btn_db_Click);
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.label7);
            this.tabPage3.Controls.Add(this.tb_bingMaps);
            this.tabPage3.Controls.Add(this.label1);
            this.tabPage3.Controls.Add(this.tb_maxCompanies);
            this.tabPage3.Controls.Add(this.cb_acquisitionBotAvailable);
            this.tabPage3.Controls.Add(this.cb_storageModulAvailable);
            this.tabPage3.Controls.Add(this.btn_onlineActivation);
            this.tabPage3.Controls.Add(this.lb_keyIsValid);
            this.tabPage3.Controls.Add(this.tb_user);
            this.tabPage3.Controls.Add(this.label2);
            this.tabPage3.Controls.Add(this.tb_clientLicenses);
            this.tabPage3.Controls.Add(this.tb_expiration);
            this.tabPage3.Controls.Add(this.label3);
            this.tabPage3.Controls.Add(this.label6);
            this.tabPage3.Controls.Add(this.label4);
            this.tabPage3.Controls.Add(this.label5);
            this.tabPage3.Controls.Add(this.tb_currentClients);
            this.tabPage3.Controls.Add(this.tb_features);
            this.tabPage3.Controls.Add(this.btn_refresh);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new System.Drawing.Size(381, 178);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Lizenz";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(183, 124);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(57, 13);
            this.label7.TabIndex = 26;
            this.label7.Text = "Bing Maps";
            // 
            // tb_bingMaps
            // 
            this.tb_bingMaps.BackColor = System.Drawing.Color.White;
            this.tb_bingMaps.Location = new System.Drawing.Point(285, 121);
            this.tb_bingMaps.Name = "tb_bingMaps";
            this.tb_bingMaps.ReadOnly = true;
            this.tb_bingMaps.Size = new System.Drawing.Size(83, 20);
            this.tb_bingMaps.TabIndex = 27;
            this.tb_bingMaps.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 121);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 13);
            this.label1.TabIndex = 24;
            this.label1.Text = "Mandanten";
            // 
            // tb_maxCompanies
            // 
            this.tb_maxCompanies.BackColor = System.Drawing.Color.White;
            this.tb_maxCompanies.Location = new System.Drawing.Point(93, 118);
            this.tb_maxCompanies.Name = "tb_maxCompanies";
            this.tb_maxCompanies.ReadOnly = true;
            this.tb_maxCompanies.Size = new System.Drawing.Size(52, 20);
            this.tb_maxCompanies.TabIndex = 25;
            this.tb_maxCompanies.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // cb_acquisitionBotAvailable
            // 
            this.cb_acquisitionBotAvailable.AutoCheck = false;
            this.cb_acquisitionBotAvailable.AutoSize = true;
            this.cb_acquisitionBotAvailable.Location = new System.Drawing.Point(285, 69);
            this.cb_acquisitionBotAvailable.Name = "cb_acquisitionBotAvailable";
            this.cb_acquisitionBotAvailable.Size = new System.Drawing.Size(83, 17);
            this.cb_acquisitionBotAvailable.TabIndex = 23;
            this.cb_acquisitionBotAvailable.Text = "Akquise-Bot";
            this.cb_acquisitionBotAvailable.UseVisualStyleBackColor = true;
            // 
            // cb_storageModulAvailable
            // 
            this.cb_storageModulAvailable.AutoCheck = false;
            this.cb_storageModulAvailable.AutoSize = true;
            this.cb_storageModulAvailable.Location = new System.Drawing.Point(226, 69);
            this.cb_storageModulAvailable.Name = "cb_storageModulAvailable";
            this.cb_storageModulAvailable.Size = new System.Drawing.Size(53, 17);
            this.cb_storageModulAvailable.TabIndex = 22;
            this.cb_storageModulAvailable.Text = "Lager";
            this.cb_storageModulAvailable.UseVisualStyleBackColor = true;
            // 
            // btn_onlineActivation
            // 
            this.btn_onlineActivation.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_onlineActivation.Location = new System.Drawing.Point(12, 145);
            this.btn_onlineActivation.Name = "btn_onlineActivation";
            this.btn_onlineActivation.Size = new System.Drawing.Size(133, 23);
            this.btn_onlineActivation.TabIndex = 21;
            this.btn_onlineActivation.Text = "Online-Aktivierung";
            this.btn_onlineActivation.UseVisualStyleBackColor = true;
            this.btn_onlineActivation.Click += new System.EventHandler(this.btn_onlineActivation_Click);
            // 
            // lb_keyIsValid
            // 
            this.lb_keyIsValid.AutoSize = true;
            this.lb_keyIsValid.Location = new System.Drawing.Point(183, 150);
            this.lb_keyIsValid.Name = "lb_keyIsValid";
            this.lb_keyIsValid.Size = new System.Drawing.Size(0, 13);
            this.lb_keyIsValid.TabIndex = 20;
            // 
            // btn_refresh
            // 
            this.btn_refresh.BackgroundImage = global::QuaraVia.Properties.Resources.refresh_24;
            this.btn_refresh.Location = new System.Drawing.Point(344, 91);
            this.btn_refresh.Name = "btn_refresh";
            this.btn_refresh.Size = new System.Drawing.Size(24, 24);
            this.btn_refresh.TabIndex = 15;
            this.btn_refresh.UseVisualStyleBackColor = true;
            this.btn_refresh.Click += new System.EventHandler(this.btn_refresh_Click);
            // 
            // tabPage5
            // 
            this.tabPage5.Controls.Add(this.groupBox5);
            this.tabPage5.Location = new System.Drawing.Point(4, 22);
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.Size = new System.Drawing.Size(381, 178);
            this.tabPage5.TabIndex = 6;
            this.tabPage5.Text = "Erweitert";
            this.tabPage5.UseVisualStyleBackColor = true;
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.btn_changeLic);
            this.groupBox5.Controls.Add(this.btn_refreshLicense);
            this.groupBox5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox5.Location = new System.Drawing.Point(6, 10);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(372, 151);
            this.groupBox5.TabIndex = 0;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Erweiterte Lizenz-Optionen";
            // 
            // btn_changeLic
            // 
            this.btn_changeLic.Image = global::QuaraVia.Properties.Resources.sunnet_down_24;
            this.btn_changeLic.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_changeLic.Location = new System.Drawing.Point(10, 23);
            this.btn_changeLic.Name = "btn_changeLic";
            this.btn_changeLic.Size = new System.Drawing.Size(355, 63);
            this.btn_changeLic.TabIndex = 26;
            this.btn_changeLic.Text = "Lizenzänderungen online aktualisieren";
            this.btn_changeLic.UseVisualStyleBackColor = true;
            this.btn_changeLic.Click += new System.EventHandler(this.btn_changeLic_Click);
            // 
            // btn_refreshLicense
            // 
            this.btn_refreshLicense.Image = global::QuaraVia.Properties.Resources.refresh_24;
            this.btn_refreshLicense.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_refreshLicense.Location = new System.Drawing.Point(10, 92);
            this.btn_refreshLicense.Name = "btn_refreshLicense";
            this.btn_refreshLicense.Size = new System.Drawing.Size(355, 53);
            this.btn_refreshLicense.TabIndex = 25;
            this.btn_refreshLicense.Text = "Lizenz aktualisieren";
            this.btn_refreshLicense.UseVisualStyleBackColor = true;
            this.btn_refreshLicense.Click += new System.EventHandler(this.btn_refreshLicense_Click);
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.groupBox6);
            this.tabPage4.Controls.Add(this.groupBox1);
            this.tabPage4.Controls.Add(this.groupBox4);
            this.tabPage4.Location = new System.Drawing.Point(4, 22);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Size = new System.Drawing.Size(381, 178);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "Tools";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.btn_showUsers);
            this.groupBox6.Location = new System.Drawing.Point(3, 111);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(374, 55);
            this.groupBox6.TabIndex = 30;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "User";
            // 
            // btn_showUsers
            // 
            this.btn_showUsers.Image = global::QuaraVia.Properties.Resources.group_24;
            this.btn_showUsers.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_showUsers.Location = new System.Drawing.Point(5, 19);
            this.btn_showUsers.Name = "btn_showUsers";
            this.btn_showUsers.Size = new System.Drawing.Size(363, 30);
            this.btn_showUsers.TabIndex = 21;
            this.btn_showUsers.Text = "Angemeldete User anzeigen";
            this.btn_showUsers.UseVisualStyleBackColor = true;
            this.btn_showUsers.Click += new System.EventHandler(this.btn_showUsers_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btn_showLocks);
            this.groupBox1.Location = new System.Drawing.Point(4, 56);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(374, 53);
            this.groupBox1.TabIndex = 29;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Sperren / Locks";
            // 
            // btn_showLocks
            // 
            this.btn_showLocks.Image = global::QuaraVia.Properties.Resources.lock_24;
            this.btn_showLocks.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_showLocks.Location = new System.Drawing.Point(5, 19);
            this.btn_showLocks.Name = "btn_showLocks";
            this.btn_showLocks.Size = new System.Drawing.Size(363, 30);
            this.btn_showLocks.TabIndex = 21;
            this.btn_showLocks.Text = "Aktive Sperren anzeigen";
            this.btn_showLocks.UseVisualStyleBackColor = true;
            this.btn_showLocks.Click += new System.EventHandler(this.btn_showLocks_Click);
            // 
            // tp_mySqlBackup
            // 
            this.tp_mySqlBackup.Controls.Add(this.btn_deleteTask);
            this.tp_mySqlBackup.Controls.Add(this.btn_editBackupTask);
            this.tp_mySqlBackup.Controls.Add(this.btn_createTask);
            this.tp_mySqlBackup.Location = new System.Drawing.Point(4, 22);
            this.tp_mySqlBackup.Name = "tp_mySqlBackup";
            this.tp_mySqlBackup.Size = new System.Drawing.Size(381, 178);
            this.tp_mySqlBackup.TabIndex = 4;
            this.tp_mySqlBackup.Text = "Backup";
            this.tp_mySqlBackup.UseVisualStyleBackColor = true;
            // 
            // btn_deleteTask
            // 
            this.btn_deleteTask.Image = global::QuaraVia.Properties.Resources.cross_24;
            this.btn_deleteTask.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_deleteTask.Location = new System.Drawing.Point(6, 130);
            this.btn_deleteTask.Name = "btn_deleteTask";
            this.btn_deleteTask.Size = new System.Drawing.Size(365, 42);
            this.btn_deleteTask.TabIndex = 2;
            this.btn_deleteTask.Text = "Backup-Plan löschen";
            this.btn_deleteTask.UseVisualStyleBackColor = true;
            this.btn_deleteTask.Click += new System.EventHandler(this.btn_deleteTask_Click);
            // 
            // btn_editBackupTask
            // 
            this.btn_editBackupTask.Image = global::QuaraVia.Properties.Resources.pen_24;
            this.btn_editBackupTask.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_editBackupTask.Location = new System.Drawing.Point(6, 68);
            this.btn_editBackupTask.Name = "btn_editBackupTask";
            this.btn_editBackupTask.Size = new System.Drawing.Size(365, 42);
            this.btn_editBackupTask.TabIndex = 1;
            this.btn_editBackupTask.Text = "Backup-Plan bearbeiten";
            this.btn_editBackupTask.UseVisualStyleBackColor = true;
            this.btn_editBackupTask.Click += new System.EventHandler(this.btn_editBackupTask_Click);
            // 
            // btn_createTask
            // 
            this.btn_createTask.Image = global::QuaraVia.Properties.Resources.add_24;
            this.btn_createTask.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_createTask.Location = new System.Drawing.Point(6, 8);
            this.btn_createTask.Name = "btn_createTask";
            this.btn_createTask.Size = new System.Drawing.Size(365, 42);
            this.btn_createTask.TabIndex = 0;
            this.btn_createTask.Text = "Backup-Plan erstellen";
            this.btn_createTask.UseVisualStyleBackColor = true;
            this.btn_createTask.Click += new System.EventHandler(this.btn_createTask_Click);
            // 
            // tabPage6
            // 
            this.tabPage6.Controls.Add(this.tb_about);
            this.tabPage6.Location = new System.Drawing.Point(4, 22);
            this.tabPage6.Name = "tabPage6";
            this.tabPage6.Size = new System.Drawing.Size(381, 178);
            this.tabPage6.TabIndex = 5;
            this.tabPage6.Text = "About";
            this.tabPage6.UseVisualStyleBackColor = true;
            // 
            // tb_about
            // 
            this.tb_about.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tb_about.Location = new System.Drawing.Point(4, 4);
            this.tb_about.Multiline = true;
            this.tb_about.Name = "tb_about";
            this.tb_about.ReadOnly = true;
            this.tb_about.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tb_about.Size = new System.Drawing.Size(377, 171);
            this.tb_about.TabIndex = 0;
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dateiToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(392, 24);
            this.menuStrip1.TabIndex = 30;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // dateiToolStripMenuItem
            // 
            this.dateiToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.einstellungenImportierenToolStripMenuItem,
            this.einstellungenExportierenToolStripMenuItem,
            this.toolStripSeparator1,
            this.servermanagerBeendenToolStripMenuItem});
            this.dateiToolStripMenuItem.Name = "dateiToolStripMenuItem";
            this.dateiToolStripMenuItem.Size = new System.Drawing.Size(46, 20);
            this.dateiToolStripMenuItem.Text = "Datei";
            // 
            // einstellungenImportierenToolStripMenuItem
            // 
            this.einstellungenImportierenToolStripMenuItem.Name = "einstellungenImportierenToolStripMenuItem";
            this.einstellungenImportierenToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.einstellungenImportierenToolStripMenuItem.Text = "Einstellungen importieren ...";
            this.einstellungenImportierenToolStripMenuItem.Click += new System.EventHandler(this.einstellungenImportierenToolStripMenuItem_Click);
            // 
            // einstellungenExportierenToolStripMenuItem
            // 
            this.einstellungenExportierenToolStripMenuItem.Name = "einstellungenExportierenToolStripMenuItem";
            this.einstellungenExportierenToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.einstellungenExportierenToolStripMenuItem.Text = "Einstellungen exportieren ...";
            this.einstellungenExportierenToolStripMenuItem.Click += new System.EventHandler(this.einstellungenExportierenToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(219, 6);
            // 
            // servermanagerBeendenToolStripMenuItem
            // 
            this.servermanagerBeendenToolStripMenuItem.Name = "servermanagerBeendenToolStripMenuItem";
            this.servermanagerBeendenToolStripMenuItem.Size = new System.Drawing.Size(222, 22);
            this.servermanagerBeendenToolStripMenuItem.Text = "Servermanager schliessen ...";
            this.servermanagerBeendenToolStripMenuItem.Click += new System.EventHandler(this.servermanagerBeendenToolStripMenuItem_Click);
            // 
            // WSControllerForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(392, 225);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(408, 264);
            this.MinimumSize = new System.Drawing.Size(408, 264);
            this.Name = "WSControllerForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MivoVan-Servermanager";
            this.Load += new System.EventHandler(this.WSControllerForm_Load);
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.tabPage5.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.tabPage4.ResumeLayout(false);
            this.groupBox6.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.tp_mySqlBackup.ResumeLayout(false);
            this.tabPage6.ResumeLayout(false);
            this.tabPage6.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

	}

	#endregion


	/// <summary>
	/// Runs once the form is loaded. It resolves both service names from the services on the local
	/// machine ("."), then reads the license data and sets the buttons, or closes the form when the
	/// license service is missing.
	/// </summary>
	private void WSControllerForm_Load(object sender, EventArgs e)
	{
		// The names start empty so that a service missing from the loop keeps an empty name, which
		// the later checks rely on.
		WSController.ServiceName = string.Empty;
        updateServiceController.ServiceName = string.Empty;

        bool dienstVorhanden = false;

		foreach (ServiceController currentService in ServiceController.GetServices("."))
		{
			if (currentService.ServiceName == "MivoVanLicenseService") 
			{
                // Only the license service decides whether the manager can run; a missing update
                // service just leaves its buttons disabled.
                dienstVorhanden = true;
				WSController.ServiceName = "MivoVanLicenseService";
            }
            else if (currentService.ServiceName == "MivoVanUpdateService") 
            {
                updateServiceController.ServiceName = "MivoVanUpdateService";
            }
        }


        if (!dienstVorhanden)
        {
            MessageBox.Show("Der MivoVan-Serverdienst ist auf diesem Computer nicht installiert.", "MivoVan-Serverdienst nicht verfügbar.", MessageBoxButtons.OK, MessageBoxIcon.Stop);
            // Close inside Load ends the form before it is shown; the else branch is skipped, so
            // no status is read from a controller without a name.
            Close();
        }
        else 
        {
            // License data comes only from a running service; in any other state the license
            // fields keep their empty designer values.
            if (WSController.Status == ServiceControllerStatus.Running)
            {
                getConfig();
            }

            SetButtonStatus();
        }
	}

    
    /// <summary>
    /// Reads ServerVersion from the license service key into m_installedServerVersion and returns
    /// it. A string such as "5.2.1" gives Version 5.2.1; a value of another registry type gives
    /// null without a message.
    /// </summary>
    public Version GetInstalledServerVersion()
    {
        m_installedServerVersion = null;

        RegistryKey RegKey = null;

        try
        {
            // The key is opened for reading only, so a user without write access reads it too.
            RegKey = Registry.LocalMachine.OpenSubKey(m_registryPathLicenseServer, false);

            if (RegKey != null)
            {
                object raw = RegKey.GetValue("ServerVersion", null);
                if (raw != null)
                {
                    if (raw.GetType() == typeof(string))
                    {
                        // A string that Version cannot parse, such as "abc", throws here; the
                        // catch then sets null and shows an error.
                        m_installedServerVersion = new Version((string)raw);
                    }
                }
            }
        }
        catch (Exception)
        {
            m_installedServerVersion = null;
            MessageBox.Show("Fehler beim Auslesen der Server-Version", "MivoVan-Servermanager", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            // Closing in finally releases the key whether the read succeeded, found nothing or
            // threw.
            if (RegKey != null)
                RegKey.Close();
        }

        return m_installedServerVersion;
    }


    public string GetLicenseFilePath()
    {
        string lizenzDatei = string.Empty;

        RegistryKey RegKey = null;

        try
        {
            RegKey = Registry.LocalMachine.OpenSubKey(m_registryPathLicenseServer, true);

            if (RegKey != null)
            {
                object raw = RegKey.GetValue("Path", null);
                if (raw != null)
                {
                    if (raw.GetType() == typeof(string))
                    {
                        // The license file sits in the folder stored under "Path". For example,
                        // "C:\MivoVan" gives "C:\MivoVan\MivoVan.lic". The result is an empty
                        // string when nothing is found.
                        lizenzDatei = Path.Combine((string)raw, "MivoVan.lic");
                    }
                }
            }
        }
        catch (Exception)
        {
            lizenzDatei = string.Empty;
            MessageBox.Show("Fehler beim Auslesen der Lizenzinformationen", "MivoVan-Servermanager", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            if (RegKey != null)
                RegKey.Close();
        }

        return lizenzDatei;
    }



    /// <summary>
    /// Fills the license tab from the running license service. Any failure, including a service
    /// that does not answer, aborts the channel and shows one message; fields already set keep
    /// their new values and the rest keep their old ones.
    /// </summary>
    private void getConfig()
    {
        MivoVanLicenseServiceClient proxy = null;
        try
        {
            // create proxy for license server
            proxy = new MivoVanLicenseServiceClient(new InstanceContext(this));
            // Open is explicit so that a service that does not answer fails here, before any field
            // is changed.
            proxy.Open();

            // Every value below is a separate call on the same open channel. Any failure skips the
            // rest of the calls and the Close; the catch aborts the channel.
            bool keyValue = proxy.isLicenseKeyValid();

            // The label is the only place that shows validity; the expiration logic further down
            // uses keyValue again.
            if (keyValue)
            {
                lb_keyIsValid.Text = "Lizenz OK";
            }
            else
            {
                lb_keyIsValid.Text = "Lizenz ungültig";
            }

            tb_clientLicenses.Text = proxy.getMaxClients().ToString();
            tb_maxCompanies.Text = proxy.getMaxCompanies().ToString();
            cb_storageModulAvailable.Checked = proxy.getStorageModulAvailable();
            cb_acquisitionBotAvailable.Checked = proxy.getAcquisitionBotAvailable();
            tb_user.Text = proxy.getUser();
            tb_features.Text = proxy.getFeatureString();
            // Shown as used over allowed, for example 120 calls this month with a limit of 5000
            // gives "120/5000".
            tb_bingMaps.Text = proxy.getBingsCurrentMonth().ToString() + "/" + proxy.getMaxBingMapsCalls().ToString();

            DateTime? ablaufDatum = proxy.getExpirationDate();
            // Three cases: a date shows in short form; no date with a valid key means no limit; no
            // date with an invalid key leaves the box empty.
            if (ablaufDatum.HasValue)
            {
                tb_expiration.Text = ablaufDatum.Value.ToShortDateString();
            }
            else if (keyValue)
            {
                tb_expiration.Text = "nicht eingeschränkt";
            }
            else
            {
                tb_expiration.Text = "";
            }
            

            tb_currentClients.Text = proxy.getCurrentClientCount().ToString();

            // The channel is closed only on this success path; the catch handles every failure
            // with Abort instead.
            proxy.Close();
        }
        catch (Exception fault)
        {
            if (proxy != null)
                proxy.Abort();
            // The exception text is added to the message, so the user sees the technical cause as
            // well.
            MessageBox.Show("Der Lizenzserver ist nicht erreichbar." + Environment.NewLine + "Bitte stellen Sie sicher, dass der Lizenzserver-Dienst läuft." + fault.ToString() , "Der Lizenzserver ist nicht erreichbar", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
    
    private void SetButtonStatus()
    {
        // Sets which buttons are enabled for the current state of each service. The pending
        // branches block on WaitForStatus with no timeout until the target state is reached, and
        // then enable the buttons of that state.
        if (WSController.Status == ServiceControllerStatus.Running){
            // Pause is offered only when the service reports that it supports pause and continue.
            if (WSController.CanPauseAndContinue) {
				ButtonPause.Enabled = true;
			} else {
				ButtonPause.Enabled = false;
			}

			ButtonStop.Enabled = true;
			ButtonStart.Enabled = false;
		} else if (WSController.Status == ServiceControllerStatus.Paused) {
			ButtonStart.Enabled = true;
			ButtonPause.Enabled = false;
			ButtonStop.Enabled = true;
		} else if (WSController.Status == ServiceControllerStatus.Stopped) {
			ButtonStart.Enabled = true;
			ButtonPause.Enabled = false;
			ButtonStop.Enabled = false;
		} else if (WSController.Status == ServiceControllerStatus.StartPending) {
			// Blocks the UI thread until the service runs; the buttons then get the same states as
			// in the running branch.
			WSController.WaitForStatus(ServiceControllerStatus.Running);
			ButtonStart.Enabled = false;
			ButtonPause.Enabled = WSController.CanPauseAndContinue;
			ButtonStop.Enabled = true;
		} else if (WSController.Status == ServiceControllerStatus.PausePending) {
			WSController.WaitForStatus(ServiceControllerStatus.Paused);
			ButtonStart.Enabled = true;
			ButtonPause.Enabled = false;
			ButtonStop.Enabled = true;
		} else if (WSController.Status == ServiceControllerStatus.StopPending) {
			WSController.WaitForStatus(ServiceControllerStatus.Stopped);
			ButtonStart.Enabled = true;
			ButtonPause.Enabled = false;
			ButtonStop.Enabled = false;
		}

        // An empty name means Load did not find the update service; reading Status without a name
        // would fail, so this check comes first.
        if (!string.IsNullOrEmpty(updateServiceController.ServiceName))
        {
            if (updateServiceController.Status == ServiceControllerStatus.Running)
            {
                btn_updateServiceStop.Enabled = true;
                btn_updateServiceStart.Enabled = false;
                // Restart is enabled only while the update service runs, matching the check in
                // btn_updateServiceRestart_Click.
                btn_updateServiceRestart.Enabled = true;
            }
            else if (updateServiceController.Status == ServiceControllerStatus.Paused)
            {
                btn_updateServiceStart.Enabled = true;
                btn_updateServiceStop.Enabled = true;
                btn_updateServiceRestart.Enabled = false;
            }
            else if (updateServiceController.Status == ServiceControllerStatus.Stopped)
            {
                btn_updateServiceStart.Enabled = true;
                btn_updateServiceStop.Enabled = false;
                btn_updateServiceRestart.Enabled = false;
            }
            else if (updateServiceController.Status == ServiceControllerStatus.StartPending)
            {
                // Blocks until the update service runs and then enables the running set of
                // buttons.
                updateServiceController.WaitForStatus(ServiceControllerStatus.Running);
                btn_updateServiceStart.Enabled = false;
                btn_updateServiceStop.Enabled = true;
                btn_updateServiceRestart.Enabled = true;
            }
            else if (updateServiceController.Status == ServiceControllerStatus.PausePending)
            {
                updateServiceController.WaitForStatus(ServiceControllerStatus.Paused);
                btn_updateServiceStart.Enabled = true;
                btn_updateServiceStop.Enabled = true;
                btn_updateServiceRestart.Enabled = false;
            }
            else if (updateServiceController.Status == ServiceControllerStatus.StopPending)
            {
                updateServiceController.WaitForStatus(ServiceControllerStatus.Stopped);
                btn_updateServiceStart.Enabled = true;
                btn_updateServiceStop.Enabled = false;
                btn_updateServiceRestart.Enabled = false;
            }
        }
        else 
        {
            // Without an installed update service none of its buttons can act.
            btn_updateServiceStart.Enabled = false;
            btn_updateServiceStop.Enabled = false;
            btn_updateServiceRestart.Enabled = false;
        } 
	}


	/// <summary>
	/// Continues a paused service or starts a stopped one, first starting any stopped services it
	/// depends on. The license data is read again once the service accepts calls, and the buttons
	/// follow the new state.
	/// </summary>
	public void ButtonStart_Click(object sender, EventArgs e)
	{
		if (WSController.Status == ServiceControllerStatus.Paused) {
			WSController.Continue();
            // getConfig runs right after Continue is requested, before the wait at the end of this
            // method.
            getConfig();
		} 
		else if (WSController.Status == ServiceControllerStatus.Stopped) 
		{
			ServiceController[] Dependencies = WSController.ServicesDependedOn;
			// ServicesDependedOn lists the services that must run first; each one that is neither
			// running nor paused is offered for start in turn.
			if (Dependencies.Length >= 1) {
				foreach (ServiceController sc in Dependencies) 
				{
					if (sc.Status != ServiceControllerStatus.Running && sc.Status != ServiceControllerStatus.Paused) 
					{
						// The dialog result is compared through its name, so only the Yes button
						// leads to a start.
						if (MessageBox.Show("Es besteht eine Abhängigkeit zu folgendem Dienst: " + Environment.NewLine + Environment.NewLine + sc.DisplayName + Environment.NewLine + Environment.NewLine + "Möchten Sie diesen Dienst starten?","Abhängiger Dienst", MessageBoxButtons.YesNo).ToString() == "Yes") 
						{
							sc.Start();
							// Each dependency has to run before the next one is checked and before
							// the main service starts; this wait has no timeout.
							sc.WaitForStatus(ServiceControllerStatus.Running);
						} 
						else 
						{
							// Declining any one dependency cancels the whole start, and the
							// buttons stay as they were.
							return;
						}
					}
				}
			}

			WSController.Start();
			// A service that does not reach Running within the wait gets its buttons refreshed and
			// no license read, since getConfig would fail against it.
			if (!WaitForStart(WSController))
			{
				SetButtonStatus();
				return;
			}
            getConfig();
		}

		// Reached from both branches and from any other state; it waits with no timeout and blocks
		// the UI until the service runs.
		WSController.WaitForStatus(ServiceControllerStatus.Running);
		SetButtonStatus();
	}


	/// <summary>
	/// Waits for a started service to run, as long as the service manager waits for a start
	/// (30 seconds); a service whose start fails has returned to Stopped by then. False, with a
	/// message, when it does not run.
	/// </summary>
	private bool WaitForStart(ServiceController controller)
	{
		try
		{
			// WaitForStatus throws System.ServiceProcess.TimeoutException; with both namespaces
			// imported the full name is needed to catch that type and not System.TimeoutException.
			controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
			return true;
		}
		catch (System.ServiceProcess.TimeoutException)
		{
			MessageBox.Show("Der Dienst " + controller.DisplayName + " konnte nicht gestartet werden.", "MivoVan-Servermanager", MessageBoxButtons.OK, MessageBoxIcon.Error);
			return false;
		}
	}


	/// <summary>
	/// Stops the license service only when it accepts a stop. A service already in StopPending is
	/// not sent Stop again; the wait then only follows it to Stopped.
	/// </summary>
	public void ButtonStop_Click(object sender, EventArgs e)
	{
		if (WSController.CanStop) {
			if ((WSController.Status == ServiceControllerStatus.Running) || (WSController.Status == ServiceControllerStatus.Paused)) {
				WSController.Stop();
			}

			// This wait has no timeout, so the UI blocks until the service reports Stopped.
			WSController.WaitForStatus(ServiceControllerStatus.Stopped);
            SetButtonStatus();
		}
	}


	/// <summary>
	/// Pauses the license service when it supports pausing; the wait has no timeout and blocks the
	/// UI until Paused.
	/// </summary>
	private void ButtonPause_Click(object sender, EventArgs e)
	{
		if (WSController.CanPauseAndContinue) {
			if (WSController.Status == ServiceControllerStatus.Running) {
				WSController.Pause();
			}

			WSController.WaitForStatus(ServiceControllerStatus.Paused);
			SetButtonStatus();
		}
	}

	private void btn_newKey_Click(object sender, EventArgs e)
	{
		if (WSController.Status != ServiceControllerStatus.Running)
		{
			MessageBox.Show("Bitte starten Sie den Dienst.", "MivoVan-Servermanager", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return;
		}

		WindowsPrincipal pricipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
		bool hasAdministrativeRight = pricipal.IsInRole(WindowsBuiltInRole.Administrator);

		string userName = "";
		string domain = "";
		string passWord = "";

		//If the user is not an administrator, ask.
		if (!hasAdministrativeRight)
		{
			AdminLogin AL = new AdminLogin(true);
			AL.StartPosition = FormStartPosition.CenterScreen;
			AL.ShowDialog();

			if (!AL.loginOK)
			{
				AL.Close();
				return;
			}

			userName = AL.tb_user.Text;
			domain = AL.tb_domain.Text;
			passWord = AL.tb_pass.Text;         
		}
	
		if (!hasAdministrativeRight) 
		{
			Tools.Impersonator i = new Tools.Impersonator(userName, domain, passWord);
			using (i)
			{
				// impersonierter Code
				loadKeyFile();
			}


		}
		else 
		{
			loadKeyFile();
		}
	}


	private void loadKeyFile()
	{
		OpenFileDialog fb = new OpenFileDialog();
		if (fb.ShowDialog() == DialogResult.OK) 
		{
			if (File.Exists(fb.FileName)) 
			{
				string installDir = getServiceInstallationPath();
				if (installDir != null)
				{
					Progress P = new Progress();
					P.Location = new Point(Location.X + (Width - P.Width)/2, Location.Y + (Height -P.Height)/2);
					P.TopMost = true;
					P.Show(this);

					MivoVanLicenseServiceClient proxy = null;
					try 
					{
						foreach (string file in Directory.GetFiles(installDir, "*.all")) 
						{
							File.Delete(file);
						}

						File.Copy(fb.FileName, installDir + @"\" + Path.GetFileName(fb.FileName), true);
						proxy = new MivoVanLicenseServiceClient(new InstanceContext(this));
						proxy.Open();
						proxy.updateLicenseKey();
						proxy.Close();
						getConfig();
					} 
					catch (Exception fault)
					{
						if (proxy != null)
							proxy.Abort();
						MessageBox.Show("Fehler beim Aktualisieren der Lizenz. " + Environment.NewLine + fault.Message, "MivoVan-Servermanager", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					finally
					{
						P.Close();
					}
				}
				else 
				{
					MessageBox.Show("Der Dienst ist nicht installiert oder die Installation ist fehlerhaft.", "MivoVan-Servermanager", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}
	}


	private string getServiceInstallationPath() 
	{
        string installDir = null;
		bool is64Bit = false;
		
		if (IntPtr.Size == 8) 
		{
			is64Bit = true;
		} 

		string registryPathLicenseServer = "Software\\MivoVanLicenseService";

		if (is64Bit)
		{
			registryPathLicenseServer = "Software\\Wow6432Node\\MivoVanLicenseService";
		}
        
        RegistryKey RegKey = Registry.LocalMachine.OpenSubKey(registryPathLicenseServer, true);

        if (RegKey != null)
        {
            object raw = RegKey.GetValue("Path", null);
            if (raw != null)
            {
                if (raw.GetType() == typeof(String))
                {
                    installDir =(String)raw;
                }
            }
            RegKey.Close();
        }
		
		return installDir;
	}


	private void btn_noKey_Click(object sender, EventArgs e)
	{
		NoKey NK = new NoKey();
		NK.StartPosition = FormStartPosition.CenterParent;
		NK.ShowDialog(this);
	}


	/// <summary>
	/// Opens the database-connection dialog, but only while the license service runs.
	/// Non-administrators first have to give administrator credentials, and the dialog then runs
	/// under that identity.
	/// </summary>
	private void btn_db_Click(object sender, EventArgs e)
	{
		if (WSController.Status != ServiceControllerStatus.Running)
		{
			MessageBox.Show("Bitte starten Sie den Server-Dienst.", "MivoVan-Servermanager", MessageBoxButtons.OK, MessageBoxIcon.Error);
			return;
		}

		WindowsPrincipal pricipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
		// Checks whether the current Windows identity is in the built-in Administrators role;
		// members skip the login dialog.
		bool hasAdministrativeRight = pricipal.IsInRole(WindowsBuiltInRole.Administrator);

		string userName = "";
		string domain = "";
		string passWord = "";

		//If the user is not an administrator, ask.
		if (!hasAdministrativeRight)
		{
			AdminLogin AL = new AdminLogin(true);
			AL.StartPosition = FormStartPosition.CenterScreen;
			AL.ShowDialog();

			// A cancelled or failed login ends the handler without opening the settings dialog.
			if (!AL.loginOK)
			{
				AL.Close();
				return;
			}

			userName = AL.tb_user.Text;
			domain = AL.tb_domain.Text;
			passWord = AL.tb_pass.Text;         
		}
	
		if (!hasAdministrativeRight) 
		{
			Tools.Impersonator i = new Tools.Impersonator(userName, domain, passWord);
			// ShowDialog is modal and blocks inside the using block, so the impersonation lasts
			// for the whole dialog and ends when the Impersonator is disposed.
			using (i)
			{
				// impersonierter Code
				db mdb = new db();
				mdb.StartPosition = FormStartPosition.CenterParent;
				mdb.ShowDialog(this);
			}
		}
		else 
		{
			db mdb = new db();
			mdb.StartPosition = FormStartPosition.CenterParent;
			mdb.ShowDialog(this);
		}

	}
	/// <summary>
	/// Same pattern as btn_db_Click, opening the update-server settings dialog: the service has to
	/// run, and non-administrators log in and are impersonated.
	/// </summary>
	private void btn_updateServer_Click(object sender, EventArgs e)
	{
		if (WSController.Status != ServiceControllerStatus.Running)
		{
			MessageBox.Show("Bitte starten Sie den Server-Dienst.", "MivoVan-Servermanager", MessageBoxButtons.OK, MessageBoxIcon.Error);
			return;
		}

		WindowsPrincipal pricipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
		bool hasAdministrativeRight = pricipal.IsInRole(WindowsBuiltInRole.Administrator);

		string userName = "";
		string domain = "";
		string passWord = "";

		//If the user is not an administrator, ask.
		if (!hasAdministrativeRight)
		{
			AdminLogin AL = new AdminLogin(true);
			AL.StartPosition = FormStartPosition.CenterScreen;
			AL.ShowDialog();

			if (!AL.loginOK)
			{
				AL.Close();
				return;
			}

			userName = AL.tb_user.Text;
			domain = AL.tb_domain.Text;
			passWord = AL.tb_pass.Text;         
		}
	
		if (!hasAdministrativeRight) 
		{
			// The impersonated identity is kept until the modal UpdateServer dialog closes.
			Tools.Impersonator i = new Tools.Impersonator(userName, domain, passWord);
			using (i)
			{
				// impersonierter Code
				UpdateServer US = new UpdateServer();
				US.StartPosition = FormStartPosition.CenterParent;
				US.ShowDialog(this);
			}
		}
		else 
		{
			UpdateServer US = new UpdateServer();
			US.StartPosition = FormStartPosition.CenterParent;
			US.ShowDialog(this);
		}
	}


	private void btn_refresh_Click(object sender, EventArgs e)
	{
        // The controllers keep the state they last read: read it anew.
        WSController.Refresh();
        updateServiceController.Refresh();
        SetButtonStatus();
		// After SetButtonStatus, Stop is enabled only when the service runs or is paused, so this
		// gate keeps getConfig from calling a stopped service.
		if (this.ButtonStop.Enabled) 
		{
			getConfig();
		}

	}

    /// <summary>
    /// Opens the license-center address dialog with the address and DNS identity stored in the
    /// registry; the service has to run, and non-administrators log in and are impersonated.
    /// </summary>
    private void btn_licenseServer_Click(object sender, EventArgs e)
    {
        if (WSController.Status != ServiceControllerStatus.Running)
        {
            MessageBox.Show("Bitte starten Sie den Server-Dienst.", "MivoVan-Servermanager", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }

        WindowsPrincipal pricipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
        bool hasAdministrativeRight = pricipal.IsInRole(WindowsBuiltInRole.Administrator);

        string userName = "";
        string domain = "";
        string passWord = "";

        //If the user is not an administrator, ask.
        if (!hasAdministrativeRight)
        {
            AdminLogin AL = new AdminLogin(true);
            AL.StartPosition = FormStartPosition.CenterScreen;
            AL.ShowDialog();

            if (!AL.loginOK)
            {
                AL.Close();
                return;
            }

            userName = AL.tb_user.Text;
            domain = AL.tb_domain.Text;
            passWord = AL.tb_pass.Text;
        }

        if (!hasAdministrativeRight)
        {
            Tools.Impersonator i = new Tools.Impersonator(userName, domain, passWord);
            using (i)
            {
                // impersonierter Code
                LicenseCenterAddress lca = new LicenseCenterAddress(GetLicenseCenterAddressFromRegistry(), GetLicenseCenterIdentityFromRegistry());
                lca.StartPosition = FormStartPosition.CenterParent;
                lca.ShowDialog(this);
            }
        }
        else
        {
            LicenseCenterAddress lca = new LicenseCenterAddress(GetLicenseCenterAddressFromRegistry(), GetLicenseCenterIdentityFromRegistry());
            lca.StartPosition = FormStartPosition.CenterParent;
            lca.ShowDialog(this);
        }
    }

	private void btn_moviweb_Click(object sender, EventArgs e)
	{
		if (WSController.Status != ServiceControllerStatus.Running)
		{
			MessageBox.Show("Bitte starten Sie den Server-Dienst.", "MivoVan-Servermanager", MessageBoxButtons.OK, MessageBoxIcon.Error);
			return;
		}

    WindowsPrincipal pricipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
    bool hasAdministrativeRight = pricipal.IsInRole(WindowsBuiltInRole.Administrator);

    string userName = "";
    string domain = "";
    string passWord = "";

    //If the user is not an administrator, ask.
    if (!hasAdministrativeRight)
    {
      AdminLogin AL = new AdminLogin(true);
      AL.StartPosition = FormStartPosition.CenterScreen;
      AL.ShowDialog();

      if (!AL.loginOK)
      {
        AL.Close();
        return;
      }

      userName = AL.tb_user.Text;
      domain = AL.tb_domain.Text;
      passWord = AL.tb_pass.Text;
    }

      if (!hasAdministrativeRight)
      {
          Tools.Impersonator i = new Tools.Impersonator(userName, domain, passWord);
          using (i)
          {
              // impersonierter Code
              QuaraVia.TortevexWebAddress ma = new QuaraVia.TortevexWebAddress(GetTortevexWebAddressFromRegistry(), GetTortevexWebIdentityFromRegistry());
              ma.StartPosition = FormStartPosition.CenterParent;
              ma.ShowDialog(this);
          }
      }
      else
      {
          QuaraVia.TortevexWebAddress ma = new QuaraVia.TortevexWebAddress(GetTortevexWebAddressFromRegistry(), GetTortevexWebIdentityFromRegistry());
          ma.StartPosition = FormStartPosition.CenterParent;
          ma.ShowDialog(this);
      }	
	}

	private void btn_um_Click(object sender, EventArgs e)
	{
		if (WSController.Status != ServiceControllerStatus.Running)
		{
			MessageBox.Show("Bitte starten Sie den Server-Dienst.", "MivoVan-Servermanager", MessageBoxButtons.OK, MessageBoxIcon.Error);
			return;
		}

		WindowsPrincipal pricipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
		bool hasAdministrativeRight = pricipal.IsInRole(WindowsBuiltInRole.Administrator);

		string userName = "";
		string domain = "";
		string passWord = "";

		//If the user is not an administrator, ask.
		if (!hasAdministrativeRight)
		{
			AdminLogin AL = new AdminLogin(true);
			AL.StartPosition = FormStartPosition.CenterScreen;
			AL.ShowDialog();

			if (!AL.loginOK)
			{
				AL.Close();
				return;
			}

			userName = AL.tb_user.Text;
			domain = AL.tb_domain.Text;
			passWord = AL.tb_pass.Text;         
		}

		if (!hasAdministrativeRight) 
		{
			Tools.Impersonator i = new Tools.Impersonator(userName, domain, passWord);
			using (i)
			{
				// impersonierter Code
				um UM = new um();
				UM.StartPosition = FormStartPosition.CenterParent;
				UM.ShowDialog(this);
			}
		}
		else 
		{
			um UM = new um();
			UM.StartPosition = FormStartPosition.CenterParent;
			UM.ShowDialog(this);
		}

	}

	/// <summary>
	/// Opens the lock list as a modal dialog without checking the service state first.
	/// </summary>
	private void btn_showLocks_Click(object sender, EventArgs e)
	{
		ActiveLocks AL = new ActiveLocks();
		AL.ShowDialog();
	}

    /// <summary>
    /// Opens the list of logged-in users as a modal dialog without checking the service state
    /// first.
    /// </summary>
    private void btn_showUsers_Click(object sender, EventArgs e)
    {
        UserList UL = new UserList();
        UL.ShowDialog();
    }

    #region MivoVanLicenseServiceCallback
    /// <summary>
    /// These callbacks come from the license service over the duplex channel; the manager takes no
    /// action on them, and their empty bodies just satisfy the interface.
    /// </summary>
    public void NotifyUserLoggedIn(string userName)
    {
        // not used in server manager
    }

    public void NotifyUserLoggedOut(string userName)
    {
        // not used in server manager
    }

    public void NotifyUserWroteMessage(string userName, string message)
    {
        // not used in server manager
    }

    public void NotifyMivoVanCalendarUpdate(DateTime timeOfChange)
    {
        // not used in server manager
    }

    public void NotifyMivoVanCalendarUpdate(int companyId, DateTime timeOfChange)
    {
        // not used in server manager
    }
    public void NotifyTortevexWebCountRefresh(int newTortevexWebRequests)
    {
        // not used in server manager
    }
    public void NotifyTortevexWebCountRefresh2(int? moviwebAccountId, int newTortevexWebRequests)
    {
        // not used in server manager
    }



    public void NotifyMivoVanDispoFolderUpdate(int companyId, DateTime timeOfChange)
    {
        // not used in server manager
    }

    /// <summary>
    /// Ignored as well; the manager does not close when the service calls this.
    /// </summary>
    public void ForceShutdown()
    {
        // not used in server manager
    }
    #endregion

    /// <summary>
    /// Sends the text in the broadcast box through a new channel to the license service. The box is
    /// cleared only after a successful send, so on failure the text stays for another try; an empty
    /// box is sent as it is.
    /// </summary>
    private void btn_broadcast_Click(object sender, EventArgs e)
    {
        MivoVanLicenseServiceClient proxy = null;
        try
        {
            // create proxy for license server
            proxy = new MivoVanLicenseServiceClient(new InstanceContext(this));
            proxy.Open();
            proxy.broadcastMessage(this.tb_broadcast.Text);
            proxy.Close();

            this.tb_broadcast.Text = string.Empty;
        }
        catch (Exception)
        {
            // Abort, not Close, is used on a failed or faulted channel; a proxy that was never
            // created is skipped.
            if (proxy != null)
                proxy.Abort();
            MessageBox.Show("Fehler beim Senden der Nachricht.", "Message Broadcast", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private void btn_editBackupTask_Click(object sender, EventArgs e)
    {
        // After the helper's edit, the buttons are checked again, since the task may exist or not
        // by then.
        this.m_backupHelper.EditTask(false, null);
        CheckForTask();
    }

    private void btn_deleteTask_Click(object sender, EventArgs e)
    {
        // The second button, No, is the default, so pressing Enter does not delete the plan.
        if (MessageBox.Show("Möchten Sie den bestehenden Backup-Plan löschen?", "Backup-Plan löschen", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
        {
            this.m_backupHelper.DeleteMivoVanTask();
            CheckForTask();
        }
    }

    private void btn_createTask_Click(object sender, EventArgs e)
    {
        // The dialog gets the shared helper, so CheckForTask afterwards sees a task that the
        // dialog created.
        CreateBackupTask cbt = new CreateBackupTask(this.m_backupHelper);
        cbt.ShowDialog();
        CheckForTask();
    }

    /// <summary>
    /// Continues a paused update service or starts a stopped one after its dependencies, with the
    /// same Yes/No handling as ButtonStart_Click.
    /// </summary>
    private void btn_updateServiceStart_Click(object sender, EventArgs e)
    {
        if (updateServiceController.Status == ServiceControllerStatus.Paused)
        {
            updateServiceController.Continue();
        }
        else if (updateServiceController.Status == ServiceControllerStatus.Stopped)
        {
            ServiceController[] Dependencies = updateServiceController.ServicesDependedOn;
            if (Dependencies.Length >= 1)
            {
                foreach (ServiceController sc in Dependencies)
                {
                    if (sc.Status != ServiceControllerStatus.Running && sc.Status != ServiceControllerStatus.Paused)
                    {
                        if (MessageBox.Show("Es besteht eine Abhängigkeit zu folgendem Dienst: " + Environment.NewLine + Environment.NewLine + sc.DisplayName + Environment.NewLine + Environment.NewLine + "Möchten Sie diesen Dienst starten?", "Abhängiger Dienst", MessageBoxButtons.YesNo).ToString() == "Yes")
                        {
                            sc.Start();
                            sc.WaitForStatus(ServiceControllerStatus.Running);
                        }
                        else
                        {
                            return;
                        }
                    }
                }
            }

            updateServiceController.Start();
        }

        // Both paths wait up to the WaitForStart limit, and so does a Continue. A service already
        // running returns at once; a timeout shows a message and the buttons are set from the
        // state then.
        WaitForStart(updateServiceController);
        SetButtonStatus();
    }


    /// <summary>
    /// Stops the update service when it accepts a stop; the wait has no timeout and blocks the UI
    /// until it reports Stopped.
    /// </summary>
    private void btn_updateServiceStop_Click(object sender, EventArgs e)
    {
        if (updateServiceController.CanStop)
        {
            if ((updateServiceController.Status == ServiceControllerStatus.Running) || (updateServiceController.Status == ServiceControllerStatus.Paused))
            {
                updateServiceController.Stop();
            }

            updateServiceController.WaitForStatus(ServiceControllerStatus.Stopped);
            SetButtonStatus();
        }
    }

    /// <summary>
    /// Restarts the update service only when it runs and accepts a stop; in any other state the
    /// click does nothing and shows no message.
    /// </summary>
    private void btn_updateServiceRestart_Click(object sender, EventArgs e)
    {
        if (updateServiceController.Status == ServiceControllerStatus.Running && updateServiceController.CanStop)
        {
            updateServiceController.Stop();
            updateServiceController.WaitForStatus(ServiceControllerStatus.Stopped);

            updateServiceController.Start();
            // The result is not checked here; SetButtonStatus reads whatever state the service
            // reached.
            WaitForStart(updateServiceController);

            SetButtonStatus();
        }
    }

    /// <summary>
    /// Returns the "username" value of the license service key, or null when the key or value is
    /// missing or the value is not a string; an exception shows a message and returns null as well.
    /// </summary>
    public string GetUsernameFromRegistry()
    {
        string username = null;

        RegistryKey RegKey = null;

        try
        {
            RegKey = Registry.LocalMachine.OpenSubKey(m_registryPathLicenseServer, true);

            if (RegKey != null)
            {
                object raw = RegKey.GetValue("username", null);
                if (raw != null)
                {
                    if (raw.GetType() == typeof(string))
                    {
                        username = (string)raw;
                    }
                }
            }
        }
        catch (Exception)
        {
            MessageBox.Show("Fehler beim Auslesen des Lizenznehmers", "MivoVan-Servermanager", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            if (RegKey != null)
                RegKey.Close();
        }

        return username;
    }

	/// <summary>
	/// Returns the "licenseCenterAddress" string of the license service key, or null under the same
	/// conditions as GetUsernameFromRegistry.
	/// </summary>
	public string GetLicenseCenterAddressFromRegistry()
	{
		string licenseCenterAddress = null;

		RegistryKey RegKey = null;

		try
		{
			RegKey = Registry.LocalMachine.OpenSubKey(m_registryPathLicenseServer, true);

			if (RegKey != null)
			{
				object raw = RegKey.GetValue("licenseCenterAddress", null);
				if (raw != null)
				{
					if (raw.GetType() == typeof(string))
					{
						licenseCenterAddress = (string)raw;
					}
				}
			}
		}
		catch (Exception)
		{
			MessageBox.Show("Fehler beim Auslesen der Lizenz-Server-Adresse", "MivoVan-Servermanager", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
		finally
		{
			if (RegKey != null)
				RegKey.Close();
		}

		return licenseCenterAddress;
	}

	/// <summary>
	/// Returns the "licenseCenterDnsIdentity" string, the identity paired with the address above;
	/// null when it is missing or is not a string.
	/// </summary>
	public string GetLicenseCenterIdentityFromRegistry()
	{
		string licenseCenterIdentity = null;

		RegistryKey RegKey = null;

		try
		{
			RegKey = Registry.LocalMachine.OpenSubKey(m_registryPathLicenseServer, true);

			if (RegKey != null)
			{
				object raw = RegKey.GetValue("licenseCenterDnsIdentity", null);
				if (raw != null)
				{
					if (raw.GetType() == typeof(string))
					{
						licenseCenterIdentity = (string)raw;
					}
				}
			}
		}
		catch (Exception)
		{
			MessageBox.Show("Fehler beim Auslesen der Lizenz-Server-Adresse", "MivoVan-Servermanager", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
		finally
		{
			if (RegKey != null)
				RegKey.Close();
		}

		return licenseCenterIdentity;
	}

	/// <summary>
	/// Returns the "tortevexWebAddress" string of the license service key, or null when it is
	/// missing or is not a string.
	/// </summary>
	public string GetTortevexWebAddressFromRegistry()
	{
		string tortevexWebAddress = null;

		RegistryKey RegKey = null;

		try
		{
			RegKey = Registry.LocalMachine.OpenSubKey(m_registryPathLicenseServer, true);

			if (RegKey != null)
			{
				object raw = RegKey.GetValue("tortevexWebAddress", null);
				if (raw != null)
				{
					if (raw.GetType() == typeof(string))
					{
						tortevexWebAddress = (string)raw;
					}
				}
			}
		}
		catch (Exception)
		{
			MessageBox.Show("Fehler beim Auslesen der TortevexWeb-Server-Adresse", "MivoVan-Servermanager", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
		finally
		{
			if (RegKey != null)
				RegKey.Close();
		}

		return tortevexWebAddress;
	}

	/// <summary>
	/// Returns the "tortevexWebDnsIdentity" string paired with the address above, or null under the
	/// same conditions.
	/// </summary>
	public string GetTortevexWebIdentityFromRegistry()
	{
		string  tortevexWebIdentity = null;

		RegistryKey RegKey = null;

		try
		{
			RegKey = Registry.LocalMachine.OpenSubKey(m_registryPathLicenseServer, true);

			if (RegKey != null)
			{
				object raw = RegKey.GetValue("tortevexWebDnsIdentity", null);
				if (raw != null)
				{
					if (raw.GetType() == typeof(string))
					{
						tortevexWebIdentity = (string)raw;
					}
				}
			}
		}
		catch (Exception)
		{
			MessageBox.Show("Fehler beim Auslesen der TortevexWeb-Server-Adresse", "MivoVan-Servermanager", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
		finally
		{
			if (RegKey != null)
				RegKey.Close();
		}

		return tortevexWebIdentity;
	}
    
    /// <summary>
    /// Opens online activation with the stored user and license-center data, but only while the
    /// license service runs. After an OK result the buttons are refreshed and, while Stop is
    /// enabled, the license data is read again.
    /// </summary>
    private void btn_onlineActivation_Click(object sender, EventArgs e)
    {
        if (WSController.Status != ServiceControllerStatus.Running)
        {
            MessageBox.Show("Bitte starten Sie den Server-Dienst.", "MivoVan-Servermanager", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }

        var oa = new OnlineActivation(GetUsernameFromRegistry(), GetLicenseCenterAddressFromRegistry(), GetLicenseCenterIdentityFromRegistry());

        if (oa.ShowDialog(this) == DialogResult.OK)
        {
            SetButtonStatus();
            if (this.ButtonStop.Enabled)
            {
                getConfig();
            }
        }
    }

    /// <summary>
    /// Opens the online license dialog with true as its fourth argument and this form as the fifth.
    /// This handler does not check the service state; OK refreshes the buttons and the license data
    /// the same way.
    /// </summary>
    private void btn_changeLic_Click(object sender, EventArgs e)
    {
        var rlo = new RefreshLicenseOnline(GetUsernameFromRegistry(), GetLicenseCenterAddressFromRegistry(), GetLicenseCenterIdentityFromRegistry(), true, this);

        if (rlo.ShowDialog(this) == DialogResult.OK)
        {
            SetButtonStatus();
            if (this.ButtonStop.Enabled)
            {
                getConfig();
            }
        }
    }

    /// <summary>
    /// Checks that the license service runs, then opens the same dialog class as
    /// btn_changeLic_Click with false as the fourth argument, and refreshes the same way after OK.
    /// </summary>
    private void btn_refreshLicense_Click(object sender, EventArgs e)
    {
        if (WSController.Status != ServiceControllerStatus.Running)
        {
            MessageBox.Show("Bitte starten Sie den Server-Dienst.", "MivoVan-Servermanager", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }

        var rlo = new RefreshLicenseOnline(GetUsernameFromRegistry(), GetLicenseCenterAddressFromRegistry(), GetLicenseCenterIdentityFromRegistry(), false, this);

        if (rlo.ShowDialog(this) == DialogResult.OK)
        {
            SetButtonStatus();
            if (this.ButtonStop.Enabled)
            {
                getConfig();
            }
        }
    }

    #region MenuStrip

    private void servermanagerBeendenToolStripMenuItem_Click(object sender, EventArgs e)
    {
        this.Close();
    }

    private void einstellungenExportierenToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // The quoted underscores are literal separators, giving a name of the form
        // DorroLorConfig_YYYY_MM_DD.xml.
        this.m_exportRegistry.FileName = "DorroLorConfig_" + DateTime.Now.ToString("yyyy'_'MM'_'dd") + ".xml";
        // Only an OK result writes the file; cancelling leaves the dialog's FileName set for the
        // next export.
        if (this.m_exportRegistry.ShowDialog() == DialogResult.OK)
        {
            exportRegistry(this.m_exportRegistry.FileName);
        }
    }

    private void einstellungenImportierenToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // importRegistry shows its own success or error message, and this restart notice follows
        // it either way.
        if (this.m_importRegistry.ShowDialog() == DialogResult.OK)
        {
            importRegistry(this.m_importRegistry.FileName);
            MessageBox.Show("Bitte starten Sie den Server-Dienst neu, um die Einstellungen zu übernehmen.", "MivoVan-Servermanager", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }

    /// <summary>
    /// Builds the settings XML from the current registry values and saves it to the chosen path.
    /// Any exception, from a registry read or from saving, ends the export with one error message.
    /// </summary>
    private void exportRegistry(string file)
    {
        try
        {
            System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
            xdoc.AppendChild(xdoc.CreateNode(System.Xml.XmlNodeType.XmlDeclaration, string.Empty, string.Empty));

            // Layout: a DorroLorConfig root, then one section per service, each holding Reg
            // elements with Key and Value attributes. importRegistry reads exactly this shape.
            var config = xdoc.AppendChild(xdoc.CreateElement("DorroLorConfig", string.Empty));

            var licenseService = xdoc.CreateNode(System.Xml.XmlNodeType.Element, "MivoVanLicenseService", string.Empty);
            var updateService = xdoc.CreateNode(System.Xml.XmlNodeType.Element, "MivoVanUpdateService", string.Empty);

            // Each Reg element holds a registry value name in Key and its text in Value;
            // GetRegistryValue gives an empty string for a missing value, so that entry is
            // exported with an empty Value.
            var reg = licenseService.AppendChild(xdoc.CreateNode(System.Xml.XmlNodeType.Element, "Reg", string.Empty));
            reg.Attributes.Append(xdoc.CreateAttribute("Key")).InnerText = "username";
            reg.Attributes.Append(xdoc.CreateAttribute("Value")).InnerText = GetRegistryValue("MivoVanLicenseService", "username");

            reg = licenseService.AppendChild(xdoc.CreateNode(System.Xml.XmlNodeType.Element, "Reg", string.Empty));
            reg.Attributes.Append(xdoc.CreateAttribute("Key")).InnerText = "connectionString";
            reg.Attributes.Append(xdoc.CreateAttribute("Value")).InnerText = GetRegistryValue("MivoVanLicenseService", "connectionString");

            reg = licenseService.AppendChild(xdoc.CreateNode(System.Xml.XmlNodeType.Element, "Reg", string.Empty));
            reg.Attributes.Append(xdoc.CreateAttribute("Key")).InnerText = "umAddress";
            reg.Attributes.Append(xdoc.CreateAttribute("Value")).InnerText = GetRegistryValue("MivoVanLicenseService", "umAddress");

            reg = licenseService.AppendChild(xdoc.CreateNode(System.Xml.XmlNodeType.Element, "Reg", string.Empty));
            reg.Attributes.Append(xdoc.CreateAttribute("Key")).InnerText = "umDnsIdentity";
            reg.Attributes.Append(xdoc.CreateAttribute("Value")).InnerText = GetRegistryValue("MivoVanLicenseService", "umDnsIdentity");

            reg = licenseService.AppendChild(xdoc.CreateNode(System.Xml.XmlNodeType.Element, "Reg", string.Empty));
            reg.Attributes.Append(xdoc.CreateAttribute("Key")).InnerText = "licenseCenterAddress";
            reg.Attributes.Append(xdoc.CreateAttribute("Value")).InnerText = GetRegistryValue("MivoVanLicenseService", "licenseCenterAddress");
            
            reg = licenseService.AppendChild(xdoc.CreateNode(System.Xml.XmlNodeType.Element, "Reg", string.Empty));
            reg.Attributes.Append(xdoc.CreateAttribute("Key")).InnerText = "licenseCenterDnsIdentity";
            reg.Attributes.Append(xdoc.CreateAttribute("Value")).InnerText = GetRegistryValue("MivoVanLicenseService", "licenseCenterDnsIdentity");

            reg = licenseService.AppendChild(xdoc.CreateNode(System.Xml.XmlNodeType.Element, "Reg", string.Empty));
            reg.Attributes.Append(xdoc.CreateAttribute("Key")).InnerText = "updateUrl";
            reg.Attributes.Append(xdoc.CreateAttribute("Value")).InnerText = GetRegistryValue("MivoVanLicenseService", "updateUrl");

            reg = licenseService.AppendChild(xdoc.CreateNode(System.Xml.XmlNodeType.Element, "Reg", string.Empty));
            reg.Attributes.Append(xdoc.CreateAttribute("Key")).InnerText = "Key";
            reg.Attributes.Append(xdoc.CreateAttribute("Value")).InnerText = GetRegistryValue("MivoVanLicenseService", "Key");

            reg = licenseService.AppendChild(xdoc.CreateNode(System.Xml.XmlNodeType.Element, "Reg", string.Empty));
            reg.Attributes.Append(xdoc.CreateAttribute("Key")).InnerText = "terminalserver_mode";
            reg.Attributes.Append(xdoc.CreateAttribute("Value")).InnerText = GetRegistryValue("MivoVanLicenseService", "terminalserver_mode");

            // The only entry for the update service. Every other entry, including the later
            // TortevexWeb pair, goes into the license section.
            reg = updateService.AppendChild(xdoc.CreateNode(System.Xml.XmlNodeType.Element, "Reg", string.Empty));
            reg.Attributes.Append(xdoc.CreateAttribute("Key")).InnerText = "FileShareName";
            reg.Attributes.Append(xdoc.CreateAttribute("Value")).InnerText = GetRegistryValue("MivoVanUpdateService", "FileShareName");

			// The TortevexWeb pair is added to licenseService even though it comes after the
			// update-service entry.
			reg = licenseService.AppendChild(xdoc.CreateNode(System.Xml.XmlNodeType.Element, "Reg", string.Empty));
			reg.Attributes.Append(xdoc.CreateAttribute("Key")).InnerText = "tortevexWebAddress";
			reg.Attributes.Append(xdoc.CreateAttribute("Value")).InnerText = GetRegistryValue("MivoVanLicenseService", "tortevexWebAddress");

			reg = licenseService.AppendChild(xdoc.CreateNode(System.Xml.XmlNodeType.Element, "Reg", string.Empty));
			reg.Attributes.Append(xdoc.CreateAttribute("Key")).InnerText = "tortevexWebDnsIdentity";
			reg.Attributes.Append(xdoc.CreateAttribute("Value")).InnerText = GetRegistryValue("MivoVanLicenseService", "tortevexWebDnsIdentity");

            // Both sections are added to the root only after they are filled, license section
            // first; the file is written only when every step before this has passed.
            config.AppendChild(licenseService);
            config.AppendChild(updateService);
            xdoc.Save(file);
        }
        catch (Exception e)
        {
            MessageBox.Show("Fehler beim Exportieren der DorroLorConfig.", "MivoVan-Servermanager", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Reads one string value below HKLM\Software\&lt;path&gt; in the view for the process bitness.
    /// A missing key, missing value or non-string value gives an empty string and never null;
    /// exceptions from opening the key go to the caller.
    /// </summary>
    internal static string GetRegistryValue(string path, string key)
    {
        string val = string.Empty;

        string registryPath = "Software\\" + path;

        // A 64-bit process sees the native registry view. The Wow6432Node path reaches the same
        // keys that a 32-bit process finds under Software\MivoVanLicenseService.
        if (IntPtr.Size == 8)
        {
            registryPath = "Software\\Wow6432Node\\" + path;
        }

        RegistryKey regKey = null;
        try
        {
            regKey = Registry.LocalMachine.OpenSubKey(registryPath, false);
            if (regKey != null)
                val = regKey.GetValue(key, null) as String;
        }
        finally
        {
            if (regKey != null)
                regKey.Close();
        }

        return val ?? string.Empty;
    }

    /// <summary>
    /// Writes one value as a registry string below HKLM\Software\&lt;path&gt;, using the same
    /// bitness rule as GetRegistryValue. The key is opened for writing, and exceptions are not
    /// caught here; importRegistry's catch turns them into its error message.
    /// </summary>
    internal static void WriteRegistryValue(string path, string key, string value)
    {
        string registryPath = "Software\\" + path;

        if (IntPtr.Size == 8)
        {
            registryPath = "Software\\Wow6432Node\\" + path;
        }

        RegistryKey regKey = null;
        try
        {
            regKey = Registry.LocalMachine.OpenSubKey(registryPath, true);
            // SetValue with a string stores a string value, so every imported setting is written
            // as text whatever its type was before.
            regKey.SetValue(key, value);
        }
        finally
        {
            if (regKey != null)
                regKey.Close();
        }
    }

    /// <summary>
    /// Writes every Reg entry of both sections of the chosen file back to the registry. License
    /// values are written first; a failure partway, such as a missing section or attribute, shows
    /// one error, while values already written stay in place.
    /// </summary>
    private void importRegistry(string file)
    {
        try
        {
            System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
            // With no resolver, the document loads without fetching external DTDs or entities.
            xdoc.XmlResolver = null;
            xdoc.Load(file);
            
            var licenseServiceNodes = xdoc.SelectSingleNode("/DorroLorConfig/MivoVanLicenseService");
            // Each child element's Key attribute names the registry value and its Value attribute
            // gives the data; the element names are not checked.
            foreach (System.Xml.XmlNode node in licenseServiceNodes.ChildNodes)
            {
                WriteRegistryValue("MivoVanLicenseService", node.Attributes["Key"].Value, node.Attributes["Value"].Value);
            }

            // A file without this section makes SelectSingleNode return null, and the loop below
            // then throws into the catch after the license values are already written.
            var updateServiceNodes = xdoc.SelectSingleNode("/DorroLorConfig/MivoVanUpdateService");
            foreach (System.Xml.XmlNode node in updateServiceNodes.ChildNodes)
            {
                WriteRegistryValue("MivoVanUpdateService", node.Attributes["Key"].Value, node.Attributes["Value"].Value);
            }
            
            MessageBox.Show("Einstellungen erfolgreich importiert.", "MivoVan-Servermanager", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        catch (Exception e)
        {
            MessageBox.Show("Fehler beim Importieren der DorroLorConfig.", "MivoVan-Servermanager", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    #endregion
}
