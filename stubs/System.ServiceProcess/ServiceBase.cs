// Stands in for the Windows service manager's side of a service program (ServiceBase): Run hosts
// the services as mono-service does. It keeps the lock file /tmp/<service name>.lock with the
// process's PID, the service's status and whether it can pause (ServiceController reads it), and
// turns signals into the service manager's controls: TERM stops (OnStop; a system shutdown sends
// TERM too), USR1 pauses (OnPause), USR2 continues (OnContinue). A service whose OnStart throws is
// reported Stopped and its process ends, as Windows' ServiceBase does. Only the members this suite calls.
using System.ComponentModel;
using System.IO;
using Mono.Unix;
using Mono.Unix.Native;

namespace System.ServiceProcess
{
    public class ServiceBase : Component
    {
        private ServiceControllerStatus m_status;

        public string ServiceName { get; set; }

        public bool CanPauseAndContinue { get; set; }

        public bool CanShutdown { get; set; }

        protected virtual void OnStart(string[] args)
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnContinue()
        {
        }

        protected virtual void OnShutdown()
        {
        }

        public static void Run(ServiceBase service)
        {
            Run(new ServiceBase[] { service });
        }

        /// <summary>
        /// Blocks until TERM has stopped the services. A service whose lock file names a running
        /// process is not started twice.
        /// </summary>
        public static void Run(ServiceBase[] services)
        {
            var signals = new UnixSignal[] { new UnixSignal(Signum.SIGTERM), new UnixSignal(Signum.SIGUSR1), new UnixSignal(Signum.SIGUSR2) };
            foreach (ServiceBase service in services)
            {
                if (ServiceController.ReadLockFile(service.ServiceName) != null)
                {
                    Console.Error.WriteLine("Service " + service.ServiceName + " is already running.");
                    return;
                }
            }
            foreach (ServiceBase service in services)
            {
                service.SetStatus(ServiceControllerStatus.StartPending);
                try
                {
                    service.OnStart(new string[0]);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Service " + service.ServiceName + " cannot be started. " + e);
                    service.SetStatus(ServiceControllerStatus.Stopped);
                    return;
                }
                service.SetStatus(ServiceControllerStatus.Running);
            }
            while (true)
            {
                int signal = UnixSignal.WaitAny(signals);
                foreach (ServiceBase service in services)
                {
                    if (signal == 0)
                    {
                        service.SetStatus(ServiceControllerStatus.StopPending);
                        service.OnStop();
                        File.Delete(ServiceController.LockFile(service.ServiceName));
                    }
                    else if (signal == 1 && service.CanPauseAndContinue && service.m_status == ServiceControllerStatus.Running)
                    {
                        service.SetStatus(ServiceControllerStatus.PausePending);
                        service.OnPause();
                        service.SetStatus(ServiceControllerStatus.Paused);
                    }
                    else if (signal == 2 && service.CanPauseAndContinue && service.m_status == ServiceControllerStatus.Paused)
                    {
                        service.SetStatus(ServiceControllerStatus.ContinuePending);
                        service.OnContinue();
                        service.SetStatus(ServiceControllerStatus.Running);
                    }
                }
                if (signal == 0)
                {
                    return;
                }
            }
        }

        private void SetStatus(ServiceControllerStatus status)
        {
            m_status = status;
            string lockFile = ServiceController.LockFile(ServiceName);
            File.WriteAllLines(lockFile + ".new", new string[] { Syscall.getpid().ToString(), status.ToString(), CanPauseAndContinue.ToString() });
            // rename replaces the lock file in one step, so a reader never finds it missing.
            Syscall.rename(lockFile + ".new", lockFile);
        }
    }
}
