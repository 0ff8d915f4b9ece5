namespace SetupMivoVanDB
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.btn_createMneoDb = new System.Windows.Forms.Button();
            this.btn_enableClr = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.pb_enableClr = new System.Windows.Forms.PictureBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.pb__initializeMneoDb = new System.Windows.Forms.PictureBox();
            this.pb_createMneoDb = new System.Windows.Forms.PictureBox();
            this.btn_initializeMneoDb = new System.Windows.Forms.Button();
            this.btn_mneoDbLdfPath = new System.Windows.Forms.Button();
            this.btn_mneoDbMdfPath = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.tb_mneoDbLdfPath = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tb_mneoDbMdfPath = new System.Windows.Forms.TextBox();
            this.btn_geoDbLdfPath = new System.Windows.Forms.Button();
            this.btn_createGeoDb = new System.Windows.Forms.Button();
            this.btn_geoDbMdfPath = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.pb_initializeGeoDb = new System.Windows.Forms.PictureBox();
            this.pb_createGeoDb = new System.Windows.Forms.PictureBox();
            this.btn_initializeGeoDb = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.tb_geoDbLdfPath = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.tb_geoDbMdfPath = new System.Windows.Forms.TextBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.pb_connectionCheck = new System.Windows.Forms.PictureBox();
            this.btn_testSQLConnection = new System.Windows.Forms.Button();
            this.label9 = new System.Windows.Forms.Label();
            this.tb_SQLInstance = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.tb_sa_Pwd = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.tb_SQLServerIp = new System.Windows.Forms.TextBox();
            this.btn_close = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.pb_initilizeDBRunning = new System.Windows.Forms.ProgressBar();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.pb_openFirewall = new System.Windows.Forms.PictureBox();
            this.btn_openFirewall = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_enableClr)).BeginInit();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb__initializeMneoDb)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_createMneoDb)).BeginInit();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_initializeGeoDb)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_createGeoDb)).BeginInit();
            this.groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_connectionCheck)).BeginInit();
            this.groupBox5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_openFirewall)).BeginInit();
            this.SuspendLayout();
            // 
            // btn_createMneoDb
            // 
            this.btn_createMneoDb.Location = new System.Drawing.Point(9, 93);
            this.btn_createMneoDb.Name = "btn_createMneoDb";
            this.btn_createMneoDb.Size = new System.Drawing.Size(388, 30);
            this.btn_createMneoDb.TabIndex = 10;
            this.btn_createMneoDb.Text = "MNeoDB anlegen";
            this.btn_createMneoDb.UseVisualStyleBackColor = true;
            this.btn_createMneoDb.Click += new System.EventHandler(this.btn_createMneoDb_Click);
            // 
            // btn_enableClr
            // 
            this.btn_enableClr.Location = new System.Drawing.Point(6, 19);
            this.btn_enableClr.Name = "btn_enableClr";
            this.btn_enableClr.Size = new System.Drawing.Size(391, 30);
            this.btn_enableClr.TabIndex = 5;
            this.btn_enableClr.Text = "MSSQL: CLR aktivieren";
            this.btn_enableClr.UseVisualStyleBackColor = true;
            this.btn_enableClr.Click += new System.EventHandler(this.btn_enableClr_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.pb_enableClr);
            this.groupBox1.Controls.Add(this.btn_enableClr);
            this.groupBox1.Location = new System.Drawing.Point(12, 124);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(439, 57);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "SQL Server Common Language Runtime";
            // 
            // pb_enableClr
            // 
            this.pb_enableClr.Image = global::SetupMivoVanDB.Properties.Resources.check_mark_16;
            this.pb_enableClr.Location = new System.Drawing.Point(408, 26);
            this.pb_enableClr.Name = "pb_enableClr";
            this.pb_enableClr.Size = new System.Drawing.Size(16, 16);
            this.pb_enableClr.TabIndex = 2;
            this.pb_enableClr.TabStop = false;
            this.pb_enableClr.Visible = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.pb__initializeMneoDb);
            this.groupBox2.Controls.Add(this.pb_createMneoDb);
            this.groupBox2.Controls.Add(this.btn_initializeMneoDb);
            this.groupBox2.Controls.Add(this.btn_mneoDbLdfPath);
            this.groupBox2.Controls.Add(this.btn_mneoDbMdfPath);
            this.groupBox2.Controls.Add(this.btn_createMneoDb);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.tb_mneoDbLdfPath);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.tb_mneoDbMdfPath);
            this.groupBox2.Location = new System.Drawing.Point(12, 187);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(439, 168);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "MivoVan-Datenbank";
            // 
            // pb__initializeMneoDb
            // 
            this.pb__initializeMneoDb.Image = global::SetupMivoVanDB.Properties.Resources.check_mark_16;
            this.pb__initializeMneoDb.Location = new System.Drawing.Point(408, 137);
            this.pb__initializeMneoDb.Name = "pb__initializeMneoDb";
            this.pb__initializeMneoDb.Size = new System.Drawing.Size(16, 16);
            this.pb__initializeMneoDb.TabIndex = 9;
            this.pb__initializeMneoDb.TabStop = false;
            this.pb__initializeMneoDb.Visible = false;
            // 
            // pb_createMneoDb
            // 
            this.pb_createMneoDb.Image = global::SetupMivoVanDB.Properties.Resources.check_mark_16;
            this.pb_createMneoDb.Location = new System.Drawing.Point(408, 101);
            this.pb_createMneoDb.Name = "pb_createMneoDb";
            this.pb_createMneoDb.Size = new System.Drawing.Size(16, 16);
            this.pb_createMneoDb.TabIndex = 8;
            this.pb_createMneoDb.TabStop = false;
            this.pb_createMneoDb.Visible = false;
            // 
            // btn_initializeMneoDb
            // 
            this.btn_initializeMneoDb.Location = new System.Drawing.Point(9, 129);
            this.btn_initializeMneoDb.Name = "btn_initializeMneoDb";
            this.btn_initializeMneoDb.Size = new System.Drawing.Size(388, 30);
            this.btn_initializeMneoDb.TabIndex = 11;
            this.btn_initializeMneoDb.Text = "MNeoDB initialisieren";
            this.btn_initializeMneoDb.UseVisualStyleBackColor = true;
            this.btn_initializeMneoDb.Click += new System.EventHandler(this.btn_initializeMneoDb_Click);
            // 
            // btn_mneoDbLdfPath
            // 
            this.btn_mneoDbLdfPath.Location = new System.Drawing.Point(403, 65);
            this.btn_mneoDbLdfPath.Name = "btn_mneoDbLdfPath";
            this.btn_mneoDbLdfPath.Size = new System.Drawing.Size(29, 23);
            this.btn_mneoDbLdfPath.TabIndex = 9;
            this.btn_mneoDbLdfPath.Text = "...";
            this.btn_mneoDbLdfPath.UseVisualStyleBackColor = true;
            this.btn_mneoDbLdfPath.Click += new System.EventHandler(this.btn_mneoDbLdfPath_Click);
            // 
            // btn_mneoDbMdfPath
            // 
            this.btn_mneoDbMdfPath.Location = new System.Drawing.Point(403, 41);
            this.btn_mneoDbMdfPath.Name = "btn_mneoDbMdfPath";
            this.btn_mneoDbMdfPath.Size = new System.Drawing.Size(29, 23);
            this.btn_mneoDbMdfPath.TabIndex = 7;
            this.btn_mneoDbMdfPath.Text = "...";
            this.btn_mneoDbMdfPath.UseVisualStyleBackColor = true;
            this.btn_mneoDbMdfPath.Click += new System.EventHandler(this.btn_mneoDbMdfPath_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 70);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(48, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Protokoll";
            // 
            // tb_mneoDbLdfPath
            // 
            this.tb_mneoDbLdfPath.Location = new System.Drawing.Point(75, 67);
            this.tb_mneoDbLdfPath.Name = "tb_mneoDbLdfPath";
            this.tb_mneoDbLdfPath.Size = new System.Drawing.Size(322, 20);
            this.tb_mneoDbLdfPath.TabIndex = 8;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 44);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(63, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Zeilendaten";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(6, 21);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(93, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Daten-Verzeichnis";
            // 
            // tb_mneoDbMdfPath
            // 
            this.tb_mneoDbMdfPath.Location = new System.Drawing.Point(75, 41);
            this.tb_mneoDbMdfPath.Name = "tb_mneoDbMdfPath";
            this.tb_mneoDbMdfPath.Size = new System.Drawing.Size(322, 20);
            this.tb_mneoDbMdfPath.TabIndex = 6;
            // 
            // btn_geoDbLdfPath
            // 
            this.btn_geoDbLdfPath.Location = new System.Drawing.Point(403, 65);
            this.btn_geoDbLdfPath.Name = "btn_geoDbLdfPath";
            this.btn_geoDbLdfPath.Size = new System.Drawing.Size(29, 23);
            this.btn_geoDbLdfPath.TabIndex = 15;
            this.btn_geoDbLdfPath.Text = "...";
            this.btn_geoDbLdfPath.UseVisualStyleBackColor = true;
            this.btn_geoDbLdfPath.Click += new System.EventHandler(this.btn_geoDbLdfPath_Click);
            // 
            // btn_createGeoDb
            // 
            this.btn_createGeoDb.Location = new System.Drawing.Point(9, 93);
            this.btn_createGeoDb.Name = "btn_createGeoDb";
            this.btn_createGeoDb.Size = new System.Drawing.Size(388, 30);
            this.btn_createGeoDb.TabIndex = 16;
            this.btn_createGeoDb.Text = "GEO-Datenbank anlegen";
            this.btn_createGeoDb.UseVisualStyleBackColor = true;
            this.btn_createGeoDb.Click += new System.EventHandler(this.btn_createGeoDb_Click);
            // 
            // btn_geoDbMdfPath
            // 
            this.btn_geoDbMdfPath.Location = new System.Drawing.Point(403, 41);
            this.btn_geoDbMdfPath.Name = "btn_geoDbMdfPath";
            this.btn_geoDbMdfPath.Size = new System.Drawing.Size(29, 23);
            this.btn_geoDbMdfPath.TabIndex = 13;
            this.btn_geoDbMdfPath.Text = "...";
            this.btn_geoDbMdfPath.UseVisualStyleBackColor = true;
            this.btn_geoDbMdfPath.Click += new System.EventHandler(this.btn_geoDbMdfPath_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.pb_initializeGeoDb);
            this.groupBox3.Controls.Add(this.pb_createGeoDb);
            this.groupBox3.Controls.Add(this.btn_initializeGeoDb);
            this.groupBox3.Controls.Add(this.btn_geoDbLdfPath);
            this.groupBox3.Controls.Add(this.btn_geoDbMdfPath);
            this.groupBox3.Controls.Add(this.btn_createGeoDb);
            this.groupBox3.Controls.Add(this.label4);
            this.groupBox3.Controls.Add(this.tb_geoDbLdfPath);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.tb_geoDbMdfPath);
            this.groupBox3.Location = new System.Drawing.Point(12, 361);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(439, 170);
            this.groupBox3.TabIndex = 7;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "GEO-Datenbank ";
            // 
            // pb_initializeGeoDb
            // 
            this.pb_initializeGeoDb.Image = global::SetupMivoVanDB.Properties.Resources.check_mark_16;
            this.pb_initializeGeoDb.Location = new System.Drawing.Point(408, 137);
            this.pb_initializeGeoDb.Name = "pb_initializeGeoDb";
            this.pb_initializeGeoDb.Size = new System.Drawing.Size(16, 16);
            this.pb_initializeGeoDb.TabIndex = 11;
            this.pb_initializeGeoDb.TabStop = false;
            this.pb_initializeGeoDb.Visible = false;
            // 
            // pb_createGeoDb
            // 
            this.pb_createGeoDb.Image = global::SetupMivoVanDB.Properties.Resources.check_mark_16;
            this.pb_createGeoDb.Location = new System.Drawing.Point(408, 101);
            this.pb_createGeoDb.Name = "pb_createGeoDb";
            this.pb_createGeoDb.Size = new System.Drawing.Size(16, 16);
            this.pb_createGeoDb.TabIndex = 10;
            this.pb_createGeoDb.TabStop = false;
            this.pb_createGeoDb.Visible = false;
            // 
            // btn_initializeGeoDb
            // 
            this.btn_initializeGeoDb.Location = new System.Drawing.Point(9, 129);
            this.btn_initializeGeoDb.Name = "btn_initializeGeoDb";
            this.btn_initializeGeoDb.Size = new System.Drawing.Size(388, 30);
            this.btn_initializeGeoDb.TabIndex = 17;
            this.btn_initializeGeoDb.Text = "GEO-Datenbank initialisieren";
            this.btn_initializeGeoDb.UseVisualStyleBackColor = true;
            this.btn_initializeGeoDb.Click += new System.EventHandler(this.btn_initializeGeoDb_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 70);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(48, 13);
            this.label4.TabIndex = 4;
            this.label4.Text = "Protokoll";
            // 
            // tb_geoDbLdfPath
            // 
            this.tb_geoDbLdfPath.Location = new System.Drawing.Point(75, 67);
            this.tb_geoDbLdfPath.Name = "tb_geoDbLdfPath";
            this.tb_geoDbLdfPath.Size = new System.Drawing.Size(322, 20);
            this.tb_geoDbLdfPath.TabIndex = 14;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 44);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(63, 13);
            this.label5.TabIndex = 2;
            this.label5.Text = "Zeilendaten";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(6, 21);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(93, 13);
            this.label6.TabIndex = 1;
            this.label6.Text = "Daten-Verzeichnis";
            // 
            // tb_geoDbMdfPath
            // 
            this.tb_geoDbMdfPath.Location = new System.Drawing.Point(75, 41);
            this.tb_geoDbMdfPath.Name = "tb_geoDbMdfPath";
            this.tb_geoDbMdfPath.Size = new System.Drawing.Size(322, 20);
            this.tb_geoDbMdfPath.TabIndex = 12;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.pb_connectionCheck);
            this.groupBox4.Controls.Add(this.btn_testSQLConnection);
            this.groupBox4.Controls.Add(this.label9);
            this.groupBox4.Controls.Add(this.tb_SQLInstance);
            this.groupBox4.Controls.Add(this.label7);
            this.groupBox4.Controls.Add(this.tb_sa_Pwd);
            this.groupBox4.Controls.Add(this.label8);
            this.groupBox4.Controls.Add(this.tb_SQLServerIp);
            this.groupBox4.Location = new System.Drawing.Point(12, 12);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(439, 106);
            this.groupBox4.TabIndex = 8;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "SQL Server Verbindungsdaten";
            // 
            // pb_connectionCheck
            // 
            this.pb_connectionCheck.Image = global::SetupMivoVanDB.Properties.Resources.check_mark_16;
            this.pb_connectionCheck.Location = new System.Drawing.Point(408, 81);
            this.pb_connectionCheck.Name = "pb_connectionCheck";
            this.pb_connectionCheck.Size = new System.Drawing.Size(16, 16);
            this.pb_connectionCheck.TabIndex = 12;
            this.pb_connectionCheck.TabStop = false;
            this.pb_connectionCheck.Visible = false;
            // 
            // btn_testSQLConnection
            // 
            this.btn_testSQLConnection.Location = new System.Drawing.Point(260, 77);
            this.btn_testSQLConnection.Name = "btn_testSQLConnection";
            this.btn_testSQLConnection.Size = new System.Drawing.Size(137, 23);
            this.btn_testSQLConnection.TabIndex = 4;
            this.btn_testSQLConnection.Text = "Verbindung prüfen";
            this.btn_testSQLConnection.UseVisualStyleBackColor = true;
            this.btn_testSQLConnection.Click += new System.EventHandler(this.btn_testSQLConnection_Click);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(6, 26);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(65, 13);
            this.label9.TabIndex = 10;
            this.label9.Text = "SQL-Instanz";
            // 
            // tb_SQLInstance
            // 
            this.tb_SQLInstance.Location = new System.Drawing.Point(110, 23);
            this.tb_SQLInstance.Name = "tb_SQLInstance";
            this.tb_SQLInstance.Size = new System.Drawing.Size(322, 20);
            this.tb_SQLInstance.TabIndex = 1;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(6, 52);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(66, 13);
            this.label7.TabIndex = 8;
            this.label7.Text = "sa-Kennwort";
            // 
            // tb_sa_Pwd
            // 
            this.tb_sa_Pwd.Location = new System.Drawing.Point(110, 49);
            this.tb_sa_Pwd.Name = "tb_sa_Pwd";
            this.tb_sa_Pwd.PasswordChar = '*';
            this.tb_sa_Pwd.Size = new System.Drawing.Size(322, 20);
            this.tb_sa_Pwd.TabIndex = 2;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(6, 78);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(75, 13);
            this.label8.TabIndex = 6;
            this.label8.Text = "SQL Server IP";
            // 
            // tb_SQLServerIp
            // 
            this.tb_SQLServerIp.Location = new System.Drawing.Point(110, 75);
            this.tb_SQLServerIp.Name = "tb_SQLServerIp";
            this.tb_SQLServerIp.Size = new System.Drawing.Size(108, 20);
            this.tb_SQLServerIp.TabIndex = 3;
            this.tb_SQLServerIp.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // btn_close
            // 
            this.btn_close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_close.Location = new System.Drawing.Point(307, 602);
            this.btn_close.Name = "btn_close";
            this.btn_close.Size = new System.Drawing.Size(144, 23);
            this.btn_close.TabIndex = 100;
            this.btn_close.Text = "Schließen";
            this.btn_close.UseVisualStyleBackColor = true;
            this.btn_close.Click += new System.EventHandler(this.btn_close_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // pb_initilizeDBRunning
            // 
            this.pb_initilizeDBRunning.Location = new System.Drawing.Point(11, 602);
            this.pb_initilizeDBRunning.Name = "pb_initilizeDBRunning";
            this.pb_initilizeDBRunning.Size = new System.Drawing.Size(290, 23);
            this.pb_initilizeDBRunning.Step = 20;
            this.pb_initilizeDBRunning.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.pb_initilizeDBRunning.TabIndex = 101;
            this.pb_initilizeDBRunning.Visible = false;
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.btn_openFirewall);
            this.groupBox5.Controls.Add(this.pb_openFirewall);
            this.groupBox5.Location = new System.Drawing.Point(12, 538);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(439, 58);
            this.groupBox5.TabIndex = 102;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Windows Firewall";
            // 
            // pb_openFirewall
            // 
            this.pb_openFirewall.Image = global::SetupMivoVanDB.Properties.Resources.check_mark_16;
            this.pb_openFirewall.Location = new System.Drawing.Point(408, 26);
            this.pb_openFirewall.Name = "pb_openFirewall";
            this.pb_openFirewall.Size = new System.Drawing.Size(16, 16);
            this.pb_openFirewall.TabIndex = 12;
            this.pb_openFirewall.TabStop = false;
            this.pb_openFirewall.Visible = false;
            // 
            // btn_openFirewall
            // 
            this.btn_openFirewall.Location = new System.Drawing.Point(9, 19);
            this.btn_openFirewall.Name = "btn_openFirewall";
            this.btn_openFirewall.Size = new System.Drawing.Size(391, 30);
            this.btn_openFirewall.TabIndex = 13;
            this.btn_openFirewall.Text = "SQL Server-Ports in Windows Firewall öffnen";
            this.btn_openFirewall.UseVisualStyleBackColor = true;
            this.btn_openFirewall.Click += new System.EventHandler(this.btn_openFirewall_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(464, 634);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.pb_initilizeDBRunning);
            this.Controls.Add(this.btn_close);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(480, 672);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(480, 672);
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MivoVan Datenbank Setup";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pb_enableClr)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb__initializeMneoDb)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_createMneoDb)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_initializeGeoDb)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_createGeoDb)).EndInit();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_connectionCheck)).EndInit();
            this.groupBox5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pb_openFirewall)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
        private System.Data.SqlClient.SqlConnectionStringBuilder builder = new System.Data.SqlClient.SqlConnectionStringBuilder();
        private System.Windows.Forms.Button btn_createMneoDb;
        private System.Windows.Forms.Button btn_enableClr;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button btn_initializeMneoDb;
        private System.Windows.Forms.Button btn_mneoDbLdfPath;
        private System.Windows.Forms.Button btn_mneoDbMdfPath;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tb_mneoDbLdfPath;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tb_mneoDbMdfPath;
        private System.Windows.Forms.Button btn_geoDbLdfPath;
        private System.Windows.Forms.Button btn_createGeoDb;
        private System.Windows.Forms.Button btn_geoDbMdfPath;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button btn_initializeGeoDb;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox tb_geoDbLdfPath;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox tb_geoDbMdfPath;
        private System.Windows.Forms.PictureBox pb_enableClr;
        private System.Windows.Forms.PictureBox pb__initializeMneoDb;
        private System.Windows.Forms.PictureBox pb_createMneoDb;
        private System.Windows.Forms.PictureBox pb_initializeGeoDb;
        private System.Windows.Forms.PictureBox pb_createGeoDb;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox tb_SQLInstance;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox tb_sa_Pwd;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox tb_SQLServerIp;
        private System.Windows.Forms.Button btn_close;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.PictureBox pb_connectionCheck;
        private System.Windows.Forms.Button btn_testSQLConnection;
        private System.Windows.Forms.ProgressBar pb_initilizeDBRunning;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.Button btn_openFirewall;
        private System.Windows.Forms.PictureBox pb_openFirewall;

    }
}
