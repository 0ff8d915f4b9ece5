/*
 * Installs the service to run as LocalSystem with delayed automatic start. It adds a dependency on
 * the Nla or NlaSvc service when the machine has either one. After install it constructs a Core
 * instance. On commit it stops the running service for an upgrade, then starts it.
 */
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace MivoVanUpdateService
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        /// <summary>
        /// An upgrade is detected only by a non-empty OldProductCode parameter passed to the
        /// install context.
        /// </summary>
        private bool IsUpgrade => !string.IsNullOrEmpty(Context.Parameters["OldProductCode"]);

        public ProjectInstaller()
        {
            InitializeComponent();

            var dependency = getDependencyName();
            // When neither service exists, no dependency is set.
            if (!string.IsNullOrEmpty(dependency))
            {
                serviceInstaller1.ServicesDependedOn = new string[] { dependency };
            }
            this.AfterInstall += new InstallEventHandler(this.ProjectInstaller_AfterInstall);
            this.AfterUninstall += new InstallEventHandler(this.ProjectInstaller_AfterUninstall);
        }

        private void ProjectInstaller_AfterUninstall(object sender, InstallEventArgs e)
        {
        }

        private string getDependencyName()
        {
            // The first service in enumeration order that matches either name is returned.
            foreach (var controller in ServiceController.GetServices())
            {
                if(controller.ServiceName == "Nla")
                {
                    return controller.ServiceName;
                }

                if (controller.ServiceName == "NlaSvc")
                {
                    return controller.ServiceName;
                }
            }
            return null;
        }

        private void ProjectInstaller_AfterInstall(object sender, InstallEventArgs e)
        {
            // The instance is created only for its constructor's effects and is discarded.
            new RalbeRen.Core(true);
        }

        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);
            // Stopping first on an upgrade lets StartService find the service Stopped and relaunch
            // it.
            if (IsUpgrade)
            {
                StopService();
            }
            StartService();
        }

        private void StartService()
        {
            var serviceController = new ServiceController();
            foreach (var controller in ServiceController.GetServices())
            {
                // Only a Stopped service is started; running or transitioning services are left
                // alone.
                if (controller.ServiceName == "MivoVanUpdateService" && controller.Status == ServiceControllerStatus.Stopped)
                {
                    serviceController.ServiceName = "MivoVanUpdateService";
                    serviceController.Start();
                }
            }
        }


        private void StopService()
        {
            var serviceController = new ServiceController();
            foreach (var controller in ServiceController.GetServices())
            {
                if (controller.ServiceName == "MivoVanUpdateService" && controller.Status == ServiceControllerStatus.Running)
                {
                    serviceController.ServiceName = "MivoVanUpdateService";
                    serviceController.Stop();
                    // Waiting here ensures the StartService call that follows in Commit sees the
                    // Stopped status.
                    serviceController.WaitForStatus(ServiceControllerStatus.Stopped);
                }
            }
        }

    }
}
