namespace MivoVanUpdateService
{
    partial class MivoVanUpdateService
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.eventLog1 = new System.Diagnostics.EventLog();
            ((System.ComponentModel.ISupportInitialize)(this.eventLog1)).BeginInit();
            // 
            // MivoVanUpdateService
            // 
            this.ServiceName = "MivoVanUpdateService";
            ((System.ComponentModel.ISupportInitialize)(this.eventLog1)).EndInit();
        }

        private System.Diagnostics.EventLog eventLog1;
    }
}
