/*
 * Installs the MivoVanLicenseService Windows service. On construction it registers an event-log
 * source in the Application log and makes the service depend on the network location service,
 * under whichever of two names the machine uses. On commit it first stops a running instance when
 * the installer reports an upgrade, then starts the service if it is stopped. Both stop and start
 * look the service up by name among the local machine's services and act only in one matching
 * state, leaving other states as they are.
 */
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.ServiceProcess;

namespace LicenseService
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public static string eventSource = "MivoVan Server Setup";
        public static string eventLog = "Application";

        /// <summary>
        /// Only a non-empty OldProductCode parameter in the installer context marks an upgrade; a
        /// fresh install leaves it absent.
        /// </summary>
        private bool IsUpgrade
        {
            get
            {
                return !string.IsNullOrEmpty(Context.Parameters["OldProductCode"]);
            }
        }

        public ProjectInstaller()
        {
            InitializeComponent();

            // CreateEventSource throws for a source that is already registered, so it runs only
            // when the source is missing.
            if (!EventLog.SourceExists(eventSource))
            {
                EventLog.CreateEventSource(eventSource, eventLog);
            }
            this.eventLog1.Source = eventSource;
            this.eventLog1.Log = eventLog;

            // With neither Nla nor NlaSvc present, no dependency is set and the service starts
            // without one.
            string dependencyName = getDependencyName();
            if (!string.IsNullOrEmpty(dependencyName))
                this.serviceInstaller1.ServicesDependedOn = new string[] { dependencyName };

            this.BeforeUninstall += new InstallEventHandler(ProjectInstaller_BeforeUninstall);
            this.BeforeInstall += new InstallEventHandler(ProjectInstaller_BeforeInstall);
        }

        private void ProjectInstaller_AfterInstall(object sender, InstallEventArgs e)
        {
            // starts service after install
            StartService();
        }

        private void ProjectInstaller_BeforeInstall(object sender, InstallEventArgs e)
        {
        }

        private void ProjectInstaller_BeforeUninstall(object sender, InstallEventArgs e)
        {
        }

        private void StopService()
        {
            eventLog1.WriteEntry("trying to stop MivoVanLicenseService");
            // stop running Service - if running
            ServiceController[] scServices;
            scServices = ServiceController.GetServices(".");

            // One controller is named and stopped, and the loop variable only supplies name and
            // status; WaitForStatus blocks until Stopped, so the later start in Commit does not
            // meet a stopping service.
            ServiceController sc = new ServiceController();
            foreach (ServiceController scTemp in scServices)
            {
                if (scTemp.ServiceName == "MivoVanLicenseService" && scTemp.Status == ServiceControllerStatus.Running)
                {
                    sc.ServiceName = "MivoVanLicenseService";
                    sc.Stop();
                    sc.WaitForStatus(ServiceControllerStatus.Stopped);
                    eventLog1.WriteEntry("MivoVanLicenseService stopped");
                }
            }
        }

        private void StartService()
        {
            // start service - if stopped
            ServiceController[] scServices;
            scServices = ServiceController.GetServices(".");

            ServiceController sc = new ServiceController();
            foreach (ServiceController scTemp in scServices)
            {
                // Only a Stopped service is started, and Start is not awaited.
                if (scTemp.ServiceName == "MivoVanLicenseService" && scTemp.Status == ServiceControllerStatus.Stopped)
                {
                    sc.ServiceName = "MivoVanLicenseService";
                    sc.Start();
                }
            }
        }

        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);

            // Stopping comes first so that, on upgrade, StartService finds the service Stopped and
            // launches the newly installed binaries.
            if (IsUpgrade)
                StopService();
            StartService();
        }

        private string getDependencyName()
        {
            // Returns the first of the two names found in the service list, or null when neither
            // exists.
            var services = ServiceController.GetServices(".");

            foreach (var s in services)
            {
                if (s.ServiceName == "Nla")
                {
                    return s.ServiceName;
                }
                if (s.ServiceName == "NlaSvc")
                {
                    return s.ServiceName;
                }
            }
            return null;
        }
    }
}
