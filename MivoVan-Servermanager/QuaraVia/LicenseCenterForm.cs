/*
 * A dialog base whose constructor sets the title, prompt, licensee and address, and shows the
 * password row only for activation. The designer gives btn_ok no text and no handler, so each
 * subclass sets its caption and wires its own click. Activation first calls the licence center
 * directly with the password and the locally computed hardware key. On code 0 it stores the
 * licensee and then runs the shared getNewLicenseThroughService step. Refresh runs only that
 * shared step. Both map nonzero codes to messages through GetRefusalText.
 */
using System;
using System.ServiceModel;
using System.Windows.Forms;
using QuaraVia.ServiceReference1;

namespace QuaraVia
{
    /// <summary>
    /// The form that OnlineActivation and RefreshLicenseOnline share: the licensee, the licence
    /// center's address and, for the activation, the activation password.
    /// </summary>
    public class LicenseCenterForm : Form
    {
        /// <summary>
        /// The endpoint is built from this field and not from tb_address, which is read-only and
        /// shows empty text when this is null.
        /// </summary>
        protected string m_licenseCenterAddress;
        /// <summary>
        /// When this is null or empty, the endpoint is created without a DNS identity.
        /// </summary>
        protected string m_licenseCenterIdentity;
        protected Label lb_info;
        protected Label label1;
        protected TextBox tb_licensee;
        protected Label label2;
        protected TextBox tb_password;
        protected Label label3;
        protected TextBox tb_address;
        protected Button btn_ok;
        protected Button btn_cancel;

        /// <summary>
        /// Protected, so only the two subclasses construct it. Each passes its own title, prompt
        /// and whether the password row is shown.
        /// </summary>
        protected LicenseCenterForm(string title, string info, string licensee, string licenseCenterAddress, string licenseCenterIdentity, bool withPassword)
        {
            InitializeComponent();
            this.Text = title;
            lb_info.Text = info;
            tb_licensee.Text = licensee ?? string.Empty;
            // The licensee can be edited only in the activation form. In the refresh form it is
            // display only.
            tb_licensee.ReadOnly = !withPassword;
            // The password label and box are shown or hidden together.
            label2.Visible = tb_password.Visible = withPassword;
            tb_address.Text = licenseCenterAddress ?? string.Empty;
            // The raw value is kept even when null. Only the text box substitutes an empty string.
            m_licenseCenterAddress = licenseCenterAddress;
            m_licenseCenterIdentity = licenseCenterIdentity;
        }

        /// <summary>
        /// The licence center answers 0 for success; any other code is a refusal (-1: activation
        /// refused, -2: no licence for this hardware key).
        /// </summary>
        public static string GetRefusalText(int code)
        {
            string reason;
            if (code == -1)
            {
                reason = "Die Aktivierung wurde abgelehnt. Bitte prüfen Sie Lizenznehmer und Aktivierungspasswort.";
            }
            else if (code == -2)
            {
                reason = "Für diese Installation (Hardware-Schlüssel) liegt keine Lizenz vor. Bitte aktivieren Sie den MivoVan-Server zuerst online.";
            }
            else
            {
                reason = "Die Anfrage wurde abgelehnt.";
            }
            // For example, code -2 yields the prefix, the no-licence sentence, a blank line, then
            // "(Code -2)" and the support hint. Any code other than -1 and -2, including 0, gets
            // the generic sentence.
            return "MivoVan Lizenz-Center: " + reason + Environment.NewLine + Environment.NewLine + "(Code " + code + ") Bei Fragen wenden Sie sich bitte an den MivoVan-Support.";
        }

        /// <summary>
        /// Has the running licence service fetch the licence for this installation from the licence
        /// center (getNewLicense) and reports the outcome. True when the licence was received.
        /// </summary>
        protected bool getNewLicenseThroughService(MivoVanLicenseServiceCallback callback)
        {
            int code;
            try
            {
                // The callback is wrapped in the InstanceContext of the duplex client, so the
                // service can call into it while the channel is open. An exception from opening,
                // calling or closing is shown as the service being unreachable and returns false.
                var proxy = new MivoVanLicenseServiceClient(new InstanceContext(callback));
                proxy.Open();
                code = proxy.getNewLicense();
                proxy.Close();
            }
            catch (Exception fault)
            {
                MessageBox.Show("Der Lizenzserver ist nicht erreichbar." + Environment.NewLine + "Bitte stellen Sie sicher, dass der Lizenzserver-Dienst läuft." + Environment.NewLine + fault.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // Code 0 is success. Every other value is turned into a message by GetRefusalText, and
            // the method returns false.
            if (code != 0)
            {
                MessageBox.Show(GetRefusalText(code), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            MessageBox.Show("Die Lizenz wurde erfolgreich aktualisiert.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            return true;
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.lb_info = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tb_licensee = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tb_password = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tb_address = new System.Windows.Forms.TextBox();
            this.btn_ok = new System.Windows.Forms.Button();
            this.btn_cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lb_info
            // 
            this.lb_info.Location = new System.Drawing.Point(12, 9);
            this.lb_info.Name = "lb_info";
            this.lb_info.Size = new System.Drawing.Size(370, 30);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 48);
            this.label1.Name = "label1";
            this.label1.Text = "Lizenznehmer";
            // 
            // tb_licensee
            // 
            this.tb_licensee.Location = new System.Drawing.Point(140, 45);
            this.tb_licensee.Name = "tb_licensee";
            this.tb_licensee.Size = new System.Drawing.Size(242, 20);
            this.tb_licensee.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 74);
            this.label2.Name = "label2";
            this.label2.Text = "Aktivierungspasswort";
            // 
            // tb_password
            // 
            this.tb_password.Location = new System.Drawing.Point(140, 71);
            this.tb_password.Name = "tb_password";
            this.tb_password.PasswordChar = '*';
            this.tb_password.Size = new System.Drawing.Size(242, 20);
            this.tb_password.TabIndex = 1;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 100);
            this.label3.Name = "label3";
            this.label3.Text = "Lizenz-Center";
            // 
            // tb_address
            // 
            this.tb_address.Location = new System.Drawing.Point(140, 97);
            this.tb_address.Name = "tb_address";
            this.tb_address.ReadOnly = true;
            this.tb_address.Size = new System.Drawing.Size(242, 20);
            this.tb_address.TabStop = false;
            // 
            // btn_ok
            // 
            this.btn_ok.Location = new System.Drawing.Point(196, 130);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(100, 23);
            this.btn_ok.TabIndex = 2;
            this.btn_ok.UseVisualStyleBackColor = true;
            // 
            // btn_cancel
            // 
            this.btn_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_cancel.Location = new System.Drawing.Point(302, 130);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.Size = new System.Drawing.Size(80, 23);
            this.btn_cancel.TabIndex = 3;
            this.btn_cancel.Text = "Abbrechen";
            this.btn_cancel.UseVisualStyleBackColor = true;
            // 
            // LicenseCenterForm
            // 
            this.AcceptButton = this.btn_ok;
            this.CancelButton = this.btn_cancel;
            this.ClientSize = new System.Drawing.Size(394, 165);
            this.Controls.Add(this.lb_info);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tb_licensee);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tb_password);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.tb_address);
            this.Controls.Add(this.btn_ok);
            this.Controls.Add(this.btn_cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicenseCenterForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }

    /// <summary>
    /// Registers this installation (its hardware key) with the licence center under the activation
    /// password, then has the licence service fetch the licence.
    /// </summary>
    public class OnlineActivation : LicenseCenterForm
    {
        public OnlineActivation(string licensee, string licenseCenterAddress, string licenseCenterIdentity)
            : base("Online-Aktivierung", "Bitte geben Sie den Lizenznehmer und Ihr Aktivierungspasswort ein.", licensee, licenseCenterAddress, licenseCenterIdentity, true)
        {
            btn_ok.Text = "Aktivieren";
            // The base form leaves btn_ok unwired, so this handler is the only one attached.
            btn_ok.Click += new System.EventHandler(this.btn_ok_Click);
        }

        private void btn_ok_Click(object sender, EventArgs e)
        {
            // The licensee is trimmed before the check, but the password is not, so a password of
            // spaces passes.
            if (tb_licensee.Text.Trim().Length == 0 || tb_password.Text.Length == 0)
            {
                MessageBox.Show("Bitte geben Sie Lizenznehmer und Aktivierungspasswort ein.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            int code;
            try
            {
                // Binding from the endpoint "LicenseCenter" in the program's configuration, address and
                // DNS identity from the registry, as the licence service does it.
                var uri = new Uri(m_licenseCenterAddress);
                // new Uri throws on a null or relative address. That exception lands in the catch
                // below and is reported as the center being unreachable.
                var address = string.IsNullOrEmpty(m_licenseCenterIdentity) ? new EndpointAddress(uri) : new EndpointAddress(uri, EndpointIdentity.CreateDnsIdentity(m_licenseCenterIdentity));
                var licenseCenter = new ALock35Server.LicenseCenterClient("LicenseCenter", address);
                // The hardware key is computed on this machine and sent together with the
                // password. The licensee text is not part of this call.
                code = licenseCenter.RegisterDorroLorInstallation(tb_password.Text, ALock35.HardwareKey.Compute());
                licenseCenter.Close();
            }
            catch (Exception fault)
            {
                MessageBox.Show("Das MivoVan Lizenz-Center ist nicht erreichbar." + Environment.NewLine + "Bitte prüfen Sie die Internetverbindung und die Adresse des Lizenz-Servers (Einstellungen)." + Environment.NewLine + fault.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            if (code != 0)
            {
                MessageBox.Show(GetRefusalText(code), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The licensee is stored only after the center returns 0, so a refused or failed
            // activation never reaches this write.
            WSControllerForm.WriteRegistryValue("MivoVanLicenseService", "username", tb_licensee.Text.Trim());
            // The owner form serves as the callback when it implements
            // MivoVanLicenseServiceCallback. Otherwise, including when Owner is null, a new
            // NoCallback is passed. The dialog closes only if the service step succeeds, and the
            // registry value stays written either way.
            if (getNewLicenseThroughService(this.Owner as MivoVanLicenseServiceCallback ?? new NoCallback()))
            {
                DialogResult = DialogResult.OK;
            }
        }
    }

    /// <summary>
    /// Has the licence service fetch the licence anew (getNewLicense), with the server manager's
    /// form as the callback instance. licenseChanges only chooses the texts: both take whatever
    /// licence the licence center holds for this installation now.
    /// </summary>
    public class RefreshLicenseOnline : LicenseCenterForm
    {
        /// <summary>
        /// Passed as the callback instance, so WSControllerForm must implement
        /// MivoVanLicenseServiceCallback for this call to compile.
        /// </summary>
        private WSControllerForm m_form;

        public RefreshLicenseOnline(string licensee, string licenseCenterAddress, string licenseCenterIdentity, bool licenseChanges, WSControllerForm form)
            : base(licenseChanges ? "Lizenzänderungen online aktualisieren" : "Lizenz aktualisieren",
                   licenseChanges ? "Die Änderungen Ihrer Lizenz werden beim MivoVan Lizenz-Center abgerufen." : "Die Lizenz wird beim MivoVan Lizenz-Center neu abgerufen.",
                   licensee, licenseCenterAddress, licenseCenterIdentity, false)
        {
            m_form = form;
            btn_ok.Text = "Abrufen";
            btn_ok.Click += new System.EventHandler(this.btn_ok_Click);
        }

        private void btn_ok_Click(object sender, EventArgs e)
        {
            // This form sends nothing to the licence center itself, and its licensee and address
            // boxes are display only. On failure the dialog stays open so the user can retry.
            if (getNewLicenseThroughService(m_form))
            {
                DialogResult = DialogResult.OK;
            }
        }
    }
}
