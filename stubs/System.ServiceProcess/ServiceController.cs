// Stands in for the Windows service manager as ServiceController sees it: the services are those
// that ServiceInstaller registered under HKLM\SYSTEM\CurrentControlSet\Services in Mono's
// registry; a started service is a mono process hosted by ServiceBase.Run, which keeps its PID,
// its status and whether it can pause in the lock file /tmp/<service name>.lock. No lock file, or
// one whose process is gone, means Stopped. As Windows' ServiceController, a controller keeps the
// status it read until Refresh (WaitForStatus refreshes). Controls are signals: TERM stops, USR1
// pauses, USR2 continues. Only this machine, and only the members this suite calls.
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Mono.Unix.Native;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7,
    }

    public class TimeoutException : SystemException
    {
        public TimeoutException(string message) : base(message) { }
    }

    public class ServiceController : Component
    {
        internal const string RegistryPath = @"SYSTEM\CurrentControlSet\Services";

        private static readonly TimeSpan StartTimeout = TimeSpan.FromSeconds(30);

        public ServiceController()
        {
        }

        public ServiceController(string name)
        {
            ServiceName = name;
        }

        private string m_serviceName;
        private string[] m_state;
        private bool m_stateRead;

        public string ServiceName
        {
            get { return m_serviceName; }
            set { m_serviceName = value; Refresh(); }
        }

        public string DisplayName => (string)ReadRegistry("DisplayName") ?? ServiceName;

        /// <summary>The lock file's lines as last read (null: Stopped).</summary>
        private string[] State
        {
            get
            {
                if (!m_stateRead)
                {
                    m_state = ReadLockFile(ServiceName);
                    m_stateRead = true;
                }
                return m_state;
            }
        }

        public ServiceControllerStatus Status
        {
            get
            {
                return State == null ? ServiceControllerStatus.Stopped : (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), State[1]);
            }
        }

        public bool CanStop => Status == ServiceControllerStatus.Running || Status == ServiceControllerStatus.Paused;

        public bool CanPauseAndContinue => State != null && bool.Parse(State[2]);

        public ServiceController[] ServicesDependedOn => ((string[])ReadRegistry("DependOnService") ?? new string[0]).Select(name => new ServiceController(name)).ToArray();

        public static ServiceController[] GetServices()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryPath))
            {
                if (key == null)
                {
                    return new ServiceController[0];
                }
                // Mono's registry keeps key names in lower case: ServiceInstaller keeps the name as written.
                return key.GetSubKeyNames().Select(name =>
                {
                    using (RegistryKey service = key.OpenSubKey(name))
                    {
                        return new ServiceController((string)service.GetValue("ServiceName", name));
                    }
                }).ToArray();
            }
        }

        public static ServiceController[] GetServices(string machineName)
        {
            if (machineName != "." && machineName != Environment.MachineName)
            {
                throw new InvalidOperationException("Only the services of this computer are known.");
            }
            return GetServices();
        }

        /// <summary>
        /// Starts the stopped services this one depends on first, as Windows does (one that isn't
        /// installed fails the start), then runs the installed program with mono in its own
        /// session, so that it outlives its starter; its output goes to /tmp/&lt;service name&gt;.out.
        /// Returns once the service has written its lock file (a stopped service's is stale), also
        /// when its start then fails.
        /// </summary>
        public void Start()
        {
            string path = (string)ReadRegistry("ImagePath");
            if (path == null || new ServiceController(ServiceName).Status != ServiceControllerStatus.Stopped)
            {
                throw new InvalidOperationException("Cannot start service " + ServiceName + " on computer '.'.");
            }
            foreach (ServiceController dependency in ServicesDependedOn)
            {
                if (dependency.Status == ServiceControllerStatus.Stopped)
                {
                    dependency.Start();
                    dependency.WaitForStatus(ServiceControllerStatus.Running, StartTimeout);
                }
            }
            var startInfo = new ProcessStartInfo("/bin/sh", "-c 'setsid mono \"$0\" </dev/null >\"$1\" 2>&1 &' \"" + path + "\" \"/tmp/" + ServiceName + ".out\"")
            {
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(path),
            };
            File.Delete(LockFile(ServiceName));
            Process.Start(startInfo).WaitForExit();
            Wait(() => File.Exists(LockFile(ServiceName)), StartTimeout, "Cannot start service " + ServiceName + " on computer '.'.");
        }

        public void Stop()
        {
            Signal(Signum.SIGTERM, s => s.CanStop, "stop");
        }

        public void Pause()
        {
            Signal(Signum.SIGUSR1, s => s.Status == ServiceControllerStatus.Running && s.CanPauseAndContinue, "pause");
        }

        public void Continue()
        {
            Signal(Signum.SIGUSR2, s => s.Status == ServiceControllerStatus.Paused && s.CanPauseAndContinue, "continue");
        }

        public void Refresh()
        {
            m_stateRead = false;
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus)
        {
            WaitForStatus(desiredStatus, TimeSpan.MaxValue);
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            Wait(() => { Refresh(); return Status == desiredStatus; }, timeout, "Time out has expired and the operation has not been completed.");
        }

        private static void Wait(Func<bool> done, TimeSpan timeout, string message)
        {
            DateTime start = DateTime.UtcNow;
            while (!done())
            {
                if (DateTime.UtcNow - start > timeout)
                {
                    throw new TimeoutException(message);
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>The service manager accepts a control on the service's state now, not on this controller's last read.</summary>
        private void Signal(Signum signal, Func<ServiceController, bool> accepts, string control)
        {
            var now = new ServiceController(ServiceName);
            if (now.State == null || !accepts(now))
            {
                throw new InvalidOperationException("Cannot " + control + " " + ServiceName + " service on computer '.'.");
            }
            Syscall.kill(int.Parse(now.State[0]), signal);
        }

        private object ReadRegistry(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryPath + "\\" + ServiceName))
            {
                return key?.GetValue(name);
            }
        }

        internal static string LockFile(string serviceName)
        {
            return "/tmp/" + serviceName + ".lock";
        }

        /// <summary>
        /// The lock file's lines (PID, status, CanPauseAndContinue), or null when the service
        /// doesn't run: no lock file, or its process is gone or a zombie (state Z in /proc).
        /// </summary>
        internal static string[] ReadLockFile(string serviceName)
        {
            try
            {
                string[] state = File.ReadAllLines(LockFile(serviceName));
                string stat = File.ReadAllText("/proc/" + state[0] + "/stat");
                return stat[stat.LastIndexOf(')') + 2] == 'Z' ? null : state;
            }
            catch (IOException)
            {
                return null;
            }
        }
    }
}
