/*
 * Edits one or two string values under the licence service's registry key, then asks the running
 * service to reload them. Each subclass passes its title, label, value names, current values and
 * the proxy operation that makes the service reload, all through one protected constructor. On
 * save, the registry is written first. If that fails, the form stays open and the service is not
 * contacted. Otherwise a short-lived proxy runs the subclass's reload. A failure there only warns,
 * because the values are already stored, and the dialog still closes with OK.
 */
using System;
using System.ServiceModel;
using System.Windows.Forms;
using QuaraVia.ServiceReference1;

namespace QuaraVia
{
    /// <summary>
    /// The form that db, UpdateServer, LicenseCenterAddress, TortevexWebAddress and um share: one
    /// registry value (an address or the connection string) and, for the addresses, its DNS
    /// identity. Saving writes them to the licence service's key and has the running service
    /// reload them.
    /// </summary>
    public class ServerSettingsForm : Form
    {
        /// <summary>
        /// Registry value name for the first text box; it is written on every successful save.
        /// </summary>
        private string m_addressValueName;
        /// <summary>
        /// Null hides the identity row and means nothing is written for it on save.
        /// </summary>
        private string m_identityValueName;
        /// <summary>
        /// Receives an already opened proxy and runs only after the registry writes have succeeded.
        /// </summary>
        private Action<MivoVanLicenseServiceClient> m_reload;
        private Label lb_address;
        private TextBox tb_address;
        private Label lb_identity;
        private TextBox tb_identity;
        private Button btn_save;
        private Button btn_cancel;

        /// <summary>
        /// Without identityValueName the form shows the first value only.
        /// </summary>
        protected ServerSettingsForm(string title, string addressLabel, string addressValueName, string address, string identityValueName, string identity, Action<MivoVanLicenseServiceClient> reload)
        {
            InitializeComponent();
            this.Text = title;
            lb_address.Text = addressLabel;
            // A missing registry value or argument shows as an empty box instead of failing.
            tb_address.Text = address ?? string.Empty;
            tb_identity.Text = identity ?? string.Empty;
            // The identity box is filled even when it is hidden, but save ignores it unless an
            // identity value name was given.
            lb_identity.Visible = tb_identity.Visible = identityValueName != null;
            m_addressValueName = addressValueName;
            m_identityValueName = identityValueName;
            m_reload = reload;
        }

        private void btn_save_Click(object sender, EventArgs e)
        {
            try
            {
                WSControllerForm.WriteRegistryValue("MivoVanLicenseService", m_addressValueName, tb_address.Text.Trim());
                if (m_identityValueName != null)
                {
                    WSControllerForm.WriteRegistryValue("MivoVanLicenseService", m_identityValueName, tb_identity.Text.Trim());
                }
            }
            catch (Exception fault)
            {
                MessageBox.Show("Fehler beim Speichern der Einstellungen." + Environment.NewLine + fault.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Leaving without setting DialogResult keeps the dialog open with the user's input
                // for another try.
                return;
            }

            try
            {
                // The running service re-reads the values from the registry.
                var proxy = new MivoVanLicenseServiceClient(new InstanceContext(new NoCallback()));
                proxy.Open();
                // The reload runs only after both registry writes, so the service finds the new
                // values when it re-reads them.
                m_reload(proxy);
                proxy.Close();
            }
            catch (Exception fault)
            {
                MessageBox.Show("Die Einstellungen wurden gespeichert, aber der Server-Dienst konnte sie nicht übernehmen." + Environment.NewLine + "Bitte starten Sie den Server-Dienst neu." + Environment.NewLine + fault.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // Reached whether or not the reload worked; setting DialogResult closes the modal form
            // with OK.
            DialogResult = DialogResult.OK;
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.lb_address = new System.Windows.Forms.Label();
            this.tb_address = new System.Windows.Forms.TextBox();
            this.lb_identity = new System.Windows.Forms.Label();
            this.tb_identity = new System.Windows.Forms.TextBox();
            this.btn_save = new System.Windows.Forms.Button();
            this.btn_cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lb_address
            // 
            this.lb_address.AutoSize = true;
            this.lb_address.Location = new System.Drawing.Point(12, 15);
            this.lb_address.Name = "lb_address";
            this.lb_address.Text = "Adresse";
            // 
            // tb_address
            // 
            this.tb_address.Location = new System.Drawing.Point(110, 12);
            this.tb_address.Name = "tb_address";
            this.tb_address.Size = new System.Drawing.Size(330, 20);
            this.tb_address.TabIndex = 0;
            // 
            // lb_identity
            // 
            this.lb_identity.AutoSize = true;
            this.lb_identity.Location = new System.Drawing.Point(12, 41);
            this.lb_identity.Name = "lb_identity";
            this.lb_identity.Text = "DNS-Identität";
            // 
            // tb_identity
            // 
            this.tb_identity.Location = new System.Drawing.Point(110, 38);
            this.tb_identity.Name = "tb_identity";
            this.tb_identity.Size = new System.Drawing.Size(330, 20);
            this.tb_identity.TabIndex = 1;
            // 
            // btn_save
            // 
            this.btn_save.Location = new System.Drawing.Point(284, 70);
            this.btn_save.Name = "btn_save";
            this.btn_save.Size = new System.Drawing.Size(75, 23);
            this.btn_save.TabIndex = 2;
            this.btn_save.Text = "Speichern";
            this.btn_save.UseVisualStyleBackColor = true;
            this.btn_save.Click += new System.EventHandler(this.btn_save_Click);
            // 
            // btn_cancel
            // 
            this.btn_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_cancel.Location = new System.Drawing.Point(365, 70);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.Size = new System.Drawing.Size(75, 23);
            this.btn_cancel.TabIndex = 3;
            this.btn_cancel.Text = "Abbrechen";
            this.btn_cancel.UseVisualStyleBackColor = true;
            // 
            // ServerSettingsForm
            // 
            this.AcceptButton = this.btn_save;
            this.CancelButton = this.btn_cancel;
            this.ClientSize = new System.Drawing.Size(452, 105);
            this.Controls.Add(this.lb_address);
            this.Controls.Add(this.tb_address);
            this.Controls.Add(this.lb_identity);
            this.Controls.Add(this.tb_identity);
            this.Controls.Add(this.btn_save);
            this.Controls.Add(this.btn_cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ServerSettingsForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }

    /// <summary>
    /// Database connection: the registry's connectionString.
    /// </summary>
    public class db : ServerSettingsForm
    {
        /// <summary>
        /// Passes null for the identity name and value, so only the connection string row is shown
        /// and saved.
        /// </summary>
        public db()
            : base("Datenbankverbindung", "Verbindung", "connectionString", WSControllerForm.GetRegistryValue("MivoVanLicenseService", "connectionString"), null, null, proxy => proxy.updateConnectionString())
        {
        }
    }

    /// <summary>
    /// Update server: the registry's updateUrl.
    /// </summary>
    public class UpdateServer : ServerSettingsForm
    {
        public UpdateServer()
            : base("MivoVan Update-Server", "Update-URL", "updateUrl", WSControllerForm.GetRegistryValue("MivoVanLicenseService", "updateUrl"), null, null, proxy => proxy.updateUpdateUrl())
        {
        }
    }

    public class LicenseCenterAddress : ServerSettingsForm
    {
        /// <summary>
        /// Unlike db, UpdateServer and um, this form takes its current values from the caller
        /// instead of reading the registry itself.
        /// </summary>
        public LicenseCenterAddress(string address, string dnsIdentity)
            : base("MivoVan Lizenz-Server", "Adresse", "licenseCenterAddress", address, "licenseCenterDnsIdentity", dnsIdentity, proxy => proxy.updateLicenseCenterAddress())
        {
        }
    }

    public class TortevexWebAddress : ServerSettingsForm
    {
        public TortevexWebAddress(string address, string dnsIdentity)
            : base("TortevexWeb-Server", "Adresse", "tortevexWebAddress", address, "tortevexWebDnsIdentity", dnsIdentity, proxy => proxy.updateTortevexWebAddress())
        {
        }
    }

    public class um : ServerSettingsForm
    {
        /// <summary>
        /// Reads both the address and its DNS identity from the registry each time the form is
        /// built.
        /// </summary>
        public um()
            : base("UM-Server", "Adresse", "umAddress", WSControllerForm.GetRegistryValue("MivoVanLicenseService", "umAddress"), "umDnsIdentity", WSControllerForm.GetRegistryValue("MivoVanLicenseService", "umDnsIdentity"), proxy => proxy.updateUMAddress())
        {
        }
    }
}
