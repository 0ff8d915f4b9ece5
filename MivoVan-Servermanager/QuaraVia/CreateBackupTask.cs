/*
 * Round-trips the backup settings through the helper. The constructor reads the ini and pairs each
 * key with the text box named "tb_" plus that key. The OK handler checks the time and the program
 * path before anything is written. It then collects the same pairs back, writes the ini and asks
 * for the task. The dialog closes with OK only when CreateTask reports success.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace QuaraVia
{
    /// <summary>
    /// The backup plan's dialog: writes mssqlbackup.ini beside MsSqlBackup and has the helper
    /// create (or replace) the daily task. It opens with the values of an existing ini and task.
    /// </summary>
    public class CreateBackupTask : Form
    {
        /// <summary>
        /// Shared by the constructor and the OK handler. It supplies the ini contents, the existing
        /// task time, the program path and task creation.
        /// </summary>
        private MNeoBackupHelper m_helper;
        private Label lb_backupdir;
        private TextBox tb_backupdir;
        private Label lb_server;
        private TextBox tb_server;
        private Label lb_database;
        private TextBox tb_database;
        private Label lb_user;
        private TextBox tb_user;
        private Label lb_password;
        private TextBox tb_password;
        private Label lb_smtpserver;
        private TextBox tb_smtpserver;
        private Label lb_smtpuser;
        private TextBox tb_smtpuser;
        private Label lb_smtppassword;
        private TextBox tb_smtppassword;
        private Label lb_smtpaddress;
        private TextBox tb_smtpaddress;
        private Label lb_mailto;
        private TextBox tb_mailto;
        private CheckBox cb_autodeletebackups;
        private Label lb_time;
        private TextBox tb_time;
        private Button btn_ok;
        private Button btn_cancel;

        public CreateBackupTask(MNeoBackupHelper helper)
        {
            InitializeComponent();
            m_helper = helper;

            Dictionary<string, string> ini = m_helper.ReadIni();
            string value;
            foreach (Control c in this.Controls)
            {
                // Keys are matched by control name, so tb_server receives the ini value of
                // "server". Substring(3) strips the "tb_" prefix. Only direct children of the form
                // are visited, and every field here is a direct child.
                if (c is TextBox && c.Name.StartsWith("tb_") && ini.TryGetValue(c.Name.Substring(3), out value))
                {
                    c.Text = value;
                }
            }
            // A missing key, or any value other than "true" ignoring case, leaves the box
            // unchecked.
            cb_autodeletebackups.Checked = ini.TryGetValue("autodeletebackups", out value) && value.ToLower() == "true";
            // When GetTaskStartTime returns null, the designer default 02:00 stays.
            tb_time.Text = m_helper.GetTaskStartTime() ?? tb_time.Text;
        }

        private void btn_ok_Click(object sender, EventArgs e)
        {
            DateTime time;
            // This is an exact, culture-invariant match after trimming. "02:00" and "23:59" pass,
            // while "2:00", "24:00" and "02:00:00" are refused.
            if (!DateTime.TryParseExact(tb_time.Text.Trim(), "HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
            {
                MessageBox.Show("Bitte geben Sie die Uhrzeit im Format HH:mm ein, z.B. 02:00.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // This runs before WriteIni, so a missing program leaves the existing ini as it was.
            if (m_helper.GetBackupProgramPath() == null)
            {
                MessageBox.Show("Der Dienst ist nicht installiert oder die Installation ist fehlerhaft.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            var values = new Dictionary<string, string>();
            // Only keys listed in IniKeys are written. A key without exactly one direct child
            // named "tb_" plus that key is left out of values.
            foreach (string key in MNeoBackupHelper.IniKeys)
            {
                Control[] found = this.Controls.Find("tb_" + key, false);
                if (found.Length == 1)
                {
                    values[key] = found[0].Text.Trim();
                }
            }
            // The checkbox is written as the text true or false, which the constructor's
            // case-insensitive comparison reads back.
            values["autodeletebackups"] = cb_autodeletebackups.Checked ? "true" : "false";

            try
            {
                // If the write fails, the method returns before the task is touched and the dialog
                // stays open.
                m_helper.WriteIni(values);
            }
            catch (Exception fault)
            {
                MessageBox.Show("Die Datei mssqlbackup.ini konnte nicht geschrieben werden." + Environment.NewLine + fault.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Re-formatting the parsed time keeps it as two-digit hours and minutes. If CreateTask
            // returns false, the dialog stays open even though the ini has already been written.
            if (m_helper.CreateTask(time.ToString("HH:mm")))
            {
                DialogResult = DialogResult.OK;
            }
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.lb_backupdir = new System.Windows.Forms.Label();
            this.tb_backupdir = new System.Windows.Forms.TextBox();
            this.lb_server = new System.Windows.Forms.Label();
            this.tb_server = new System.Windows.Forms.TextBox();
            this.lb_database = new System.Windows.Forms.Label();
            this.tb_database = new System.Windows.Forms.TextBox();
            this.lb_user = new System.Windows.Forms.Label();
            this.tb_user = new System.Windows.Forms.TextBox();
            this.lb_password = new System.Windows.Forms.Label();
            this.tb_password = new System.Windows.Forms.TextBox();
            this.lb_smtpserver = new System.Windows.Forms.Label();
            this.tb_smtpserver = new System.Windows.Forms.TextBox();
            this.lb_smtpuser = new System.Windows.Forms.Label();
            this.tb_smtpuser = new System.Windows.Forms.TextBox();
            this.lb_smtppassword = new System.Windows.Forms.Label();
            this.tb_smtppassword = new System.Windows.Forms.TextBox();
            this.lb_smtpaddress = new System.Windows.Forms.Label();
            this.tb_smtpaddress = new System.Windows.Forms.TextBox();
            this.lb_mailto = new System.Windows.Forms.Label();
            this.tb_mailto = new System.Windows.Forms.TextBox();
            this.cb_autodeletebackups = new System.Windows.Forms.CheckBox();
            this.lb_time = new System.Windows.Forms.Label();
            this.tb_time = new System.Windows.Forms.TextBox();
            this.btn_ok = new System.Windows.Forms.Button();
            this.btn_cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lb_backupdir
            // 
            this.lb_backupdir.AutoSize = true;
            this.lb_backupdir.Location = new System.Drawing.Point(12, 15);
            this.lb_backupdir.Name = "lb_backupdir";
            this.lb_backupdir.Text = "Sicherungsordner";
            // 
            // tb_backupdir
            // 
            this.tb_backupdir.Location = new System.Drawing.Point(130, 12);
            this.tb_backupdir.Name = "tb_backupdir";
            this.tb_backupdir.Size = new System.Drawing.Size(250, 20);
            this.tb_backupdir.TabIndex = 0;
            // 
            // lb_server
            // 
            this.lb_server.AutoSize = true;
            this.lb_server.Location = new System.Drawing.Point(12, 41);
            this.lb_server.Name = "lb_server";
            this.lb_server.Text = "SQL-Server";
            // 
            // tb_server
            // 
            this.tb_server.Location = new System.Drawing.Point(130, 38);
            this.tb_server.Name = "tb_server";
            this.tb_server.Size = new System.Drawing.Size(250, 20);
            this.tb_server.TabIndex = 1;
            // 
            // lb_database
            // 
            this.lb_database.AutoSize = true;
            this.lb_database.Location = new System.Drawing.Point(12, 67);
            this.lb_database.Name = "lb_database";
            this.lb_database.Text = "Datenbank";
            // 
            // tb_database
            // 
            this.tb_database.Location = new System.Drawing.Point(130, 64);
            this.tb_database.Name = "tb_database";
            this.tb_database.Size = new System.Drawing.Size(250, 20);
            this.tb_database.TabIndex = 2;
            // 
            // lb_user
            // 
            this.lb_user.AutoSize = true;
            this.lb_user.Location = new System.Drawing.Point(12, 93);
            this.lb_user.Name = "lb_user";
            this.lb_user.Text = "Benutzer";
            // 
            // tb_user
            // 
            this.tb_user.Location = new System.Drawing.Point(130, 90);
            this.tb_user.Name = "tb_user";
            this.tb_user.Size = new System.Drawing.Size(250, 20);
            this.tb_user.TabIndex = 3;
            // 
            // lb_password
            // 
            this.lb_password.AutoSize = true;
            this.lb_password.Location = new System.Drawing.Point(12, 119);
            this.lb_password.Name = "lb_password";
            this.lb_password.Text = "Passwort";
            // 
            // tb_password
            // 
            this.tb_password.Location = new System.Drawing.Point(130, 116);
            this.tb_password.Name = "tb_password";
            this.tb_password.PasswordChar = '*';
            this.tb_password.Size = new System.Drawing.Size(250, 20);
            this.tb_password.TabIndex = 4;
            // 
            // lb_smtpserver
            // 
            this.lb_smtpserver.AutoSize = true;
            this.lb_smtpserver.Location = new System.Drawing.Point(12, 145);
            this.lb_smtpserver.Name = "lb_smtpserver";
            this.lb_smtpserver.Text = "SMTP-Server";
            // 
            // tb_smtpserver
            // 
            this.tb_smtpserver.Location = new System.Drawing.Point(130, 142);
            this.tb_smtpserver.Name = "tb_smtpserver";
            this.tb_smtpserver.Size = new System.Drawing.Size(250, 20);
            this.tb_smtpserver.TabIndex = 5;
            // 
            // lb_smtpuser
            // 
            this.lb_smtpuser.AutoSize = true;
            this.lb_smtpuser.Location = new System.Drawing.Point(12, 171);
            this.lb_smtpuser.Name = "lb_smtpuser";
            this.lb_smtpuser.Text = "SMTP-Benutzer";
            // 
            // tb_smtpuser
            // 
            this.tb_smtpuser.Location = new System.Drawing.Point(130, 168);
            this.tb_smtpuser.Name = "tb_smtpuser";
            this.tb_smtpuser.Size = new System.Drawing.Size(250, 20);
            this.tb_smtpuser.TabIndex = 6;
            // 
            // lb_smtppassword
            // 
            this.lb_smtppassword.AutoSize = true;
            this.lb_smtppassword.Location = new System.Drawing.Point(12, 197);
            this.lb_smtppassword.Name = "lb_smtppassword";
            this.lb_smtppassword.Text = "SMTP-Passwort";
            // 
            // tb_smtppassword
            // 
            this.tb_smtppassword.Location = new System.Drawing.Point(130, 194);
            this.tb_smtppassword.Name = "tb_smtppassword";
            this.tb_smtppassword.PasswordChar = '*';
            this.tb_smtppassword.Size = new System.Drawing.Size(250, 20);
            this.tb_smtppassword.TabIndex = 7;
            // 
            // lb_smtpaddress
            // 
            this.lb_smtpaddress.AutoSize = true;
            this.lb_smtpaddress.Location = new System.Drawing.Point(12, 223);
            this.lb_smtpaddress.Name = "lb_smtpaddress";
            this.lb_smtpaddress.Text = "Absenderadresse";
            // 
            // tb_smtpaddress
            // 
            this.tb_smtpaddress.Location = new System.Drawing.Point(130, 220);
            this.tb_smtpaddress.Name = "tb_smtpaddress";
            this.tb_smtpaddress.Size = new System.Drawing.Size(250, 20);
            this.tb_smtpaddress.TabIndex = 8;
            // 
            // lb_mailto
            // 
            this.lb_mailto.AutoSize = true;
            this.lb_mailto.Location = new System.Drawing.Point(12, 249);
            this.lb_mailto.Name = "lb_mailto";
            this.lb_mailto.Text = "Bericht an";
            // 
            // tb_mailto
            // 
            this.tb_mailto.Location = new System.Drawing.Point(130, 246);
            this.tb_mailto.Name = "tb_mailto";
            this.tb_mailto.Size = new System.Drawing.Size(250, 20);
            this.tb_mailto.TabIndex = 9;
            // 
            // cb_autodeletebackups
            // 
            this.cb_autodeletebackups.AutoSize = true;
            this.cb_autodeletebackups.Location = new System.Drawing.Point(130, 272);
            this.cb_autodeletebackups.Name = "cb_autodeletebackups";
            this.cb_autodeletebackups.TabIndex = 10;
            this.cb_autodeletebackups.Text = "Ältere Sicherungen löschen";
            // 
            // lb_time
            // 
            this.lb_time.AutoSize = true;
            this.lb_time.Location = new System.Drawing.Point(12, 301);
            this.lb_time.Name = "lb_time";
            this.lb_time.Text = "Täglich um";
            // 
            // tb_time
            // 
            this.tb_time.Location = new System.Drawing.Point(130, 298);
            this.tb_time.Name = "tb_time";
            this.tb_time.Size = new System.Drawing.Size(60, 20);
            this.tb_time.TabIndex = 11;
            this.tb_time.Text = "02:00";
            // 
            // btn_ok
            // 
            this.btn_ok.Location = new System.Drawing.Point(224, 332);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(75, 23);
            this.btn_ok.TabIndex = 12;
            this.btn_ok.Text = "Speichern";
            this.btn_ok.UseVisualStyleBackColor = true;
            this.btn_ok.Click += new System.EventHandler(this.btn_ok_Click);
            // 
            // btn_cancel
            // 
            this.btn_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_cancel.Location = new System.Drawing.Point(305, 332);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.Size = new System.Drawing.Size(75, 23);
            this.btn_cancel.TabIndex = 13;
            this.btn_cancel.Text = "Abbrechen";
            this.btn_cancel.UseVisualStyleBackColor = true;
            // 
            // CreateBackupTask
            // 
            this.AcceptButton = this.btn_ok;
            this.CancelButton = this.btn_cancel;
            this.ClientSize = new System.Drawing.Size(392, 367);
            this.Controls.Add(this.lb_backupdir);
            this.Controls.Add(this.tb_backupdir);
            this.Controls.Add(this.lb_server);
            this.Controls.Add(this.tb_server);
            this.Controls.Add(this.lb_database);
            this.Controls.Add(this.tb_database);
            this.Controls.Add(this.lb_user);
            this.Controls.Add(this.tb_user);
            this.Controls.Add(this.lb_password);
            this.Controls.Add(this.tb_password);
            this.Controls.Add(this.lb_smtpserver);
            this.Controls.Add(this.tb_smtpserver);
            this.Controls.Add(this.lb_smtpuser);
            this.Controls.Add(this.tb_smtpuser);
            this.Controls.Add(this.lb_smtppassword);
            this.Controls.Add(this.tb_smtppassword);
            this.Controls.Add(this.lb_smtpaddress);
            this.Controls.Add(this.tb_smtpaddress);
            this.Controls.Add(this.lb_mailto);
            this.Controls.Add(this.tb_mailto);
            this.Controls.Add(this.cb_autodeletebackups);
            this.Controls.Add(this.lb_time);
            this.Controls.Add(this.tb_time);
            this.Controls.Add(this.btn_ok);
            this.Controls.Add(this.btn_cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateBackupTask";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Backup-Plan erstellen";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
