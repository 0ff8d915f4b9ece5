/*
 * Wait window with a looping marquee bar and no control box or taskbar entry; the manual start
 * position leaves placement to the caller, which also has to close it.
 */
using System.Windows.Forms;

namespace QuaraVia
{
    /// <summary>
    /// "Bitte warten" window shown while the licence file is copied and reloaded.
    /// </summary>
    public class Progress : Form
    {
        private Label label1;
        private ProgressBar progressBar1;

        public Progress()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 12);
            this.label1.Name = "label1";
            this.label1.Text = "Die Lizenz wird aktualisiert. Bitte warten ...";
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 35);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(226, 18);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            // 
            // Progress
            // 
            this.ClientSize = new System.Drawing.Size(250, 65);
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "Progress";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "MivoVan-Servermanager";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
