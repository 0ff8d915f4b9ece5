/*
 * Shows records from the licence service as rows of a details list, one column per caption the
 * subclass gives. Each subclass supplies a function that turns the service's records into string
 * arrays. For every fill, the base form clears the list, opens a fresh proxy and adds each array
 * as one row. Fill runs on Load and on every refresh click, so an unreachable service leaves the
 * list empty and shows an error.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Windows.Forms;
using QuaraVia.ServiceReference1;

namespace QuaraVia
{
    /// <summary>
    /// The list that ActiveLocks and UserList share: the rows are fetched from the running service
    /// each time the form opens and when "Aktualisieren" is clicked.
    /// </summary>
    public class ServiceListForm : Form
    {
        /// <summary>
        /// Maps an opened proxy to rows; each inner array's strings fill the row's cells in column
        /// order.
        /// </summary>
        private Func<MivoVanLicenseServiceClient, string[][]> m_getRows;
        private ListView lv_items;
        private Button btn_refresh;
        private Button btn_close;

        protected ServiceListForm(string title, string[] columns, Func<MivoVanLicenseServiceClient, string[][]> getRows)
        {
            InitializeComponent();
            this.Text = title;
            foreach (string column in columns)
            {
                // Every column starts 100 pixels wide; the captions' order must match the order of
                // the strings in each row.
                lv_items.Columns.Add(column, 100);
            }
            m_getRows = getRows;
        }

        private void ServiceListForm_Load(object sender, EventArgs e)
        {
            fill();
        }

        private void btn_refresh_Click(object sender, EventArgs e)
        {
            fill();
        }

        private void fill()
        {
            // Cleared before the call, so a failed fetch shows an empty list instead of stale
            // rows.
            lv_items.Items.Clear();
            try
            {
                var proxy = new MivoVanLicenseServiceClient(new InstanceContext(new NoCallback()));
                proxy.Open();
                foreach (string[] row in m_getRows(proxy))
                {
                    lv_items.Items.Add(new ListViewItem(row));
                }
                proxy.Close();
            }
            catch (Exception fault)
            {
                MessageBox.Show("Der Lizenzserver ist nicht erreichbar." + Environment.NewLine + "Bitte stellen Sie sicher, dass der Lizenzserver-Dienst läuft." + Environment.NewLine + fault.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.lv_items = new System.Windows.Forms.ListView();
            this.btn_refresh = new System.Windows.Forms.Button();
            this.btn_close = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lv_items
            // 
            this.lv_items.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lv_items.FullRowSelect = true;
            this.lv_items.Location = new System.Drawing.Point(12, 12);
            this.lv_items.Name = "lv_items";
            this.lv_items.Size = new System.Drawing.Size(600, 250);
            this.lv_items.TabIndex = 0;
            this.lv_items.View = System.Windows.Forms.View.Details;
            // 
            // btn_refresh
            // 
            this.btn_refresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_refresh.Location = new System.Drawing.Point(426, 270);
            this.btn_refresh.Name = "btn_refresh";
            this.btn_refresh.Size = new System.Drawing.Size(100, 23);
            this.btn_refresh.TabIndex = 1;
            this.btn_refresh.Text = "Aktualisieren";
            this.btn_refresh.UseVisualStyleBackColor = true;
            this.btn_refresh.Click += new System.EventHandler(this.btn_refresh_Click);
            // 
            // btn_close
            // 
            this.btn_close.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_close.Location = new System.Drawing.Point(532, 270);
            this.btn_close.Name = "btn_close";
            this.btn_close.Size = new System.Drawing.Size(80, 23);
            this.btn_close.TabIndex = 2;
            this.btn_close.Text = "Schließen";
            this.btn_close.UseVisualStyleBackColor = true;
            // 
            // ServiceListForm
            // 
            this.CancelButton = this.btn_close;
            this.ClientSize = new System.Drawing.Size(624, 305);
            this.Controls.Add(this.lv_items);
            this.Controls.Add(this.btn_refresh);
            this.Controls.Add(this.btn_close);
            this.Name = "ServiceListForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.ServiceListForm_Load);
            this.ResumeLayout(false);
        }
        #endregion
    }

    public class ActiveLocks : ServiceListForm
    {
        public ActiveLocks()
            : base("Aktive Sperren", new[] { "Typ", "Objekt", "User", "Mandant", "Client", "gesperrt seit", "zuletzt" },
                proxy => (proxy.getActiveLocks() ?? new Lock[0]).Select(l => new[] { l.lockType.ToString(), l.objectId, l.userName, l.companyId.ToString(), l.clientID, l.firstAcquired.ToString("g"), l.lastAcquired.ToString("g") }).ToArray())
        {
        }
    }

    public class UserList : ServiceListForm
    {
        /// <summary>
        /// The two flags show as "ja" or "nein", and a login time without a value gives an empty
        /// cell.
        /// </summary>
        public UserList()
            : base("Angemeldete User", new[] { "User", "User-ID", "Mandant", "Client", "aktiv", "Ruhemodus", "angemeldet seit" },
                proxy => (proxy.GetLoggedInUsers() ?? new User[0]).Select(u => new[] { u.Username, u.UserId.ToString(), u.CompanyId.ToString(), u.ClientId, u.Active ? "ja" : "nein", u.Sleeping ? "ja" : "nein", u.LastUserLogin.HasValue ? u.LastUserLogin.Value.ToString("g") : "" }).ToArray())
        {
        }
    }
}
