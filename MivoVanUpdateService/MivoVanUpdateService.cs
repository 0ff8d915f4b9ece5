/*
 * A Windows service that looks for a newer client build when it starts and then every six hours.
 * The constructor registers the event source and wires the timer. OnStart starts the timer and
 * runs the first check on the thread pool, and each timer tick runs the same check. A check reads
 * the installed server version and downloads the recommended client version. It then compares that
 * with the installed client and downloads and verifies the client when the local one is missing or
 * older. Exceptions are written to the event log and the check returns false.
 */
using RalbeRen;
using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Timers;
namespace MivoVanUpdateService
{
    public partial class MivoVanUpdateService : ServiceBase
    {
        public static string eventSource = "MivoVan-Updateservice";
        public static string eventLog = "Application";
        
        /// <summary>
        /// 6 * 3600 * 1000 = 21,600,000 ms, six hours; AutoReset defaults to true, so Elapsed
        /// repeats until Stop.
        /// </summary>
        System.Timers.Timer m_timer = new System.Timers.Timer(6 * 3600 * 1000.0);

        public MivoVanUpdateService()
        {
            InitializeComponent();
            // The source is registered only on the first run, and later constructions reuse it.
            if (!EventLog.SourceExists(eventSource))
            {
                EventLog.CreateEventSource(eventSource, eventLog);
            }
            // Binds eventLog1 to that source so the catch block in checkForClientUpdates writes to
            // the Application log.
            eventLog1.Source = eventSource;
            eventLog1.Log = eventLog;
            m_timer.Elapsed += m_timer_Elapsed;
        }

        protected override void OnStart(string[] args)
        {
            // The timer starts before the first check, so the six-hour cycle counts from service
            // start, not from when that check finishes. The check runs beside the start, which
            // must not wait for a download.
            m_timer.Start();
            System.Threading.Tasks.Task.Run(() => checkForClientUpdates());
        }

        protected override void OnStop()
        { 
            m_timer.Stop();
        }

        protected override void OnShutdown()
        {
            base.OnShutdown();
            m_timer.Stop();
            m_timer = null;
        }

        void m_timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            checkForClientUpdates();
        }

        private bool checkForClientUpdates()
        {
            try
            {
                var core = new RalbeRen.Core(true);

                core.LogMsg("Looking for new client version", null, 1);
                
                var CurrentLocalServerVersion = core.GetInstalledServerVersion();
                // Without an installed server version the check ends before any download.
                if (CurrentLocalServerVersion == null)
                {
                    return false;
                }

                core.LogMsg("Installed Server Version found: " + CurrentLocalServerVersion.ToString(), null, 0);


                Version RecommendedClientVersion = null;
                String recommendedClientMd5 = null;
                if ((RecommendedClientVersion = core.DownloadServerVersionLookup(out recommendedClientMd5)) == null)
                {
                    return false;
                }

                core.LogMsg("Server Version Lookup File downloaded. Recommended Client Version: " + RecommendedClientVersion.ToString(), null, 0);

                var CurrentLocalClientVersion = core.GetCurrentClientVersion();
                if (CurrentLocalClientVersion == null)
                {
                    // A missing client version does not abort the check; the condition below then
                    // treats it as needing a download.
                    core.LogMsg("could not read installed client version.", null, 0);
                }
                else
                {
                    core.LogMsg("Installed Client Version found: " + CurrentLocalClientVersion.ToString(), null, 0);
                }



                // Version comparison: installed 1.2.0 against recommended 1.3.0 downloads, while
                // equal versions do not.
                if (CurrentLocalClientVersion == null || CurrentLocalClientVersion < RecommendedClientVersion)
                {
                    core.LogMsg("new client version available.", null, 0);

                    // A failed download or verification falls through to return false.
                    if (core.DownloadAndVerifyNewClient(RecommendedClientVersion,true))
                    {
                        core.LogMsg("new client version successfully downloaded and validated.", null, 0);
                        return true;
                    }
                }
                else
                {
                    core.LogMsg("no newer client version found.", null, 0);
                }

                return false;
            }
            catch (Exception ex)
            {
                // Exceptions end here, so they never reach the timer or task thread; ToString
                // keeps the stack trace.
                eventLog1.WriteEntry(ex.ToString());
                return false;
            }
        }
    }
}
