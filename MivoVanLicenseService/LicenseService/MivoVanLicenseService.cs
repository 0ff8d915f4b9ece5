/*
 * Windows service that hosts the LicenseService type in a WCF ServiceHost. The constructor makes
 * sure the event log source exists, and OnStart opens a new host. OnStop and OnShutdown call
 * LicenseService.shutdown before closing the host, so that shutdown runs while the host is still
 * open. Start, stop, pause, continue and shutdown are each written to the Application event log.
 */
using System;
using System.ServiceModel;
using System.ServiceProcess;

namespace LicenseService
{
    public partial class MivoVanLicenseService : ServiceBase
    {
        public ServiceHost serviceHost = null;

        public static string eventSource = "MivoVanLicenseService";
        public static string eventLog = "Application";

        /// <summary>
        /// This static field shadows the Logger type inside this class, so every Logger.writeLine
        /// call here goes to this one instance.
        /// </summary>
        private static Logger Logger = new Logger();

        public MivoVanLicenseService()
        {
            InitializeComponent();

            try
            {
	            // Checking for or creating the source can throw, for example without
	            // administrative rights; the error is logged to the file and construction
	            // continues.
	            if (!System.Diagnostics.EventLog.SourceExists(eventSource))
	            {
	                System.Diagnostics.EventLog.CreateEventSource(eventSource, eventLog);
	            }
                this.eventLog1.Source = eventSource;
                this.eventLog1.Log = eventLog;
            } catch(Exception e)
            {
                Logger.writeLine(e.ToString());
            }
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                // A host left over from an earlier start is closed first, so only one host listens
                // at a time.
                if (serviceHost != null)
                {
                    serviceHost.Close();
                }

                // Create a ServiceHost for the LicenseService type.
                serviceHost = new ServiceHost(typeof(LicenseService));
                // Open the ServiceHostBase to create listeners and start listening for messages.
                serviceHost.Open();
                eventLog1.WriteEntry("MivoVanLicenseService started");
            }
            catch (Exception e)
            {
                // write to logfile; the service manager reports the start as failed
                Logger.writeLine(e.ToString());
                throw;
            }
        }

        protected override void OnStop()
        {
            // Because of the null check, a second stop or a stop after shutdown skips the host
            // work and only writes the log entry.
            if (serviceHost != null)
            {
                LicenseService.shutdown();

                serviceHost.Close();
                serviceHost = null;
            }

            eventLog1.WriteEntry("MivoVanLicenseService stopped");
        }

        protected override void OnPause()
        {
            base.OnPause();
            eventLog1.WriteEntry("MivoVanLicenseService paused");
        }

        protected override void OnContinue()
        {
            base.OnContinue();
            eventLog1.WriteEntry("MivoVanLicenseService continued");
        }

        protected override void OnShutdown()
        {
            // Unlike OnStop, this handler runs the base handler before the host is closed.
            base.OnShutdown();
            if (serviceHost != null)
            {
                LicenseService.shutdown();

                serviceHost.Close();
                serviceHost = null;
            }
            eventLog1.WriteEntry("MivoVanLicenseService shut down");
        }
    }
}
