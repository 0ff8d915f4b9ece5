/*
 * Modal notice with a single OK button; it is also the accept button, so Enter or a click closes
 * the form with DialogResult.OK.
 */
using System.Windows.Forms;

namespace QuaraVia
{
    /// <summary>
    /// Tells the user that this installation has no licence key and how to get one.
    /// </summary>
    public class NoKey : Form
    {
        private Label label1;
        private Button btn_ok;

        public NoKey()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.btn_ok = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 12);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(296, 60);
            this.label1.Text = "Für diese Installation ist kein Lizenzschlüssel vorhanden." + System.Environment.NewLine + System.Environment.NewLine + "Bitte aktivieren Sie den MivoVan-Server über \"Online-Aktivierung\" auf der Seite \"Lizenz\" mit Ihrem Aktivierungspasswort.";
            // 
            // btn_ok
            // 
            this.btn_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btn_ok.Location = new System.Drawing.Point(233, 80);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(75, 23);
            this.btn_ok.TabIndex = 0;
            this.btn_ok.Text = "OK";
            this.btn_ok.UseVisualStyleBackColor = true;
            // 
            // NoKey
            // 
            this.AcceptButton = this.btn_ok;
            this.ClientSize = new System.Drawing.Size(320, 115);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btn_ok);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NoKey";
            this.Text = "Kein Lizenzschlüssel";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
