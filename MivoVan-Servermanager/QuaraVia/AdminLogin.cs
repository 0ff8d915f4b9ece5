/*
 * A modal dialog that collects a user name, domain and password and only reports what was typed.
 * Enter triggers the OK button, which closes the dialog with DialogResult.OK once a user name is
 * present. Escape or the cancel button closes it with Cancel.
 */
using System;
using System.Windows.Forms;

namespace QuaraVia
{
    /// <summary>
    /// Asks a non-administrator for an administrator's account. The caller reads loginOK and the
    /// three text boxes; the logon itself is Tools.Impersonator's.
    /// </summary>
    public class AdminLogin : Form
    {
        /// <summary>
        /// Set to true only in btn_ok_Click after the user name check passes, so cancelling or
        /// closing the window leaves it false.
        /// </summary>
        public bool loginOK = false;
        public TextBox tb_user;
        public TextBox tb_domain;
        public TextBox tb_pass;
        private Label lb_info;
        private Label label1;
        private Label label2;
        private Label label3;
        private Button btn_ok;
        private Button btn_cancel;

        public AdminLogin(bool administratorRequired)
        {
            InitializeComponent();
            if (administratorRequired)
            {
                // Without the flag, the designer's default prompt stays in place.
                lb_info.Text = "Für diese Aktion sind Administratorrechte erforderlich. Bitte melden Sie sich als Administrator an.";
            }
        }

        private void btn_ok_Click(object sender, EventArgs e)
        {
            // Only the user name is required, and the domain and password may stay empty. Because
            // of Trim, a name made only of spaces is refused.
            if (tb_user.Text.Trim().Length == 0)
            {
                MessageBox.Show("Bitte geben Sie einen Benutzernamen ein.", "Administrator-Anmeldung", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            loginOK = true;
            // Setting DialogResult closes a modal form. The early return above keeps the dialog
            // open instead.
            DialogResult = DialogResult.OK;
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.lb_info = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tb_user = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tb_domain = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tb_pass = new System.Windows.Forms.TextBox();
            this.btn_ok = new System.Windows.Forms.Button();
            this.btn_cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lb_info
            // 
            this.lb_info.Location = new System.Drawing.Point(12, 9);
            this.lb_info.Name = "lb_info";
            this.lb_info.Size = new System.Drawing.Size(290, 30);
            this.lb_info.Text = "Bitte melden Sie sich an.";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 48);
            this.label1.Name = "label1";
            this.label1.Text = "Benutzer";
            // 
            // tb_user
            // 
            this.tb_user.Location = new System.Drawing.Point(90, 45);
            this.tb_user.Name = "tb_user";
            this.tb_user.Size = new System.Drawing.Size(212, 20);
            this.tb_user.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 74);
            this.label2.Name = "label2";
            this.label2.Text = "Domäne";
            // 
            // tb_domain
            // 
            this.tb_domain.Location = new System.Drawing.Point(90, 71);
            this.tb_domain.Name = "tb_domain";
            this.tb_domain.Size = new System.Drawing.Size(212, 20);
            this.tb_domain.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 100);
            this.label3.Name = "label3";
            this.label3.Text = "Passwort";
            // 
            // tb_pass
            // 
            this.tb_pass.Location = new System.Drawing.Point(90, 97);
            this.tb_pass.Name = "tb_pass";
            this.tb_pass.PasswordChar = '*';
            this.tb_pass.Size = new System.Drawing.Size(212, 20);
            this.tb_pass.TabIndex = 2;
            // 
            // btn_ok
            // 
            this.btn_ok.Location = new System.Drawing.Point(146, 130);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(75, 23);
            this.btn_ok.TabIndex = 3;
            this.btn_ok.Text = "Anmelden";
            this.btn_ok.UseVisualStyleBackColor = true;
            this.btn_ok.Click += new System.EventHandler(this.btn_ok_Click);
            // 
            // btn_cancel
            // 
            this.btn_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_cancel.Location = new System.Drawing.Point(227, 130);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.Size = new System.Drawing.Size(75, 23);
            this.btn_cancel.TabIndex = 4;
            this.btn_cancel.Text = "Abbrechen";
            this.btn_cancel.UseVisualStyleBackColor = true;
            // 
            // AdminLogin
            // 
            this.AcceptButton = this.btn_ok;
            this.CancelButton = this.btn_cancel;
            this.ClientSize = new System.Drawing.Size(314, 165);
            this.Controls.Add(this.lb_info);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tb_user);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tb_domain);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.tb_pass);
            this.Controls.Add(this.btn_ok);
            this.Controls.Add(this.btn_cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AdminLogin";
            this.Text = "Administrator-Anmeldung";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
