// Stands in for the Windows service manager's registration of services (ServiceInstaller,
// ServiceProcessInstaller): Install registers the service under
// HKLM\SYSTEM\CurrentControlSet\Services in Mono's registry with the values Windows keeps there
// (ImagePath = the installed program, DisplayName, DependOnService, Start, DelayedAutostart) and
// the service's name as written (ServiceName); Uninstall and Rollback stop it if it runs and
// remove it. Only the members this suite calls.
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using Microsoft.Win32;

namespace System.ServiceProcess
{
    public enum ServiceStartMode
    {
        Automatic = 2,
    }

    public enum ServiceAccount
    {
        LocalSystem = 2,
    }

    /// <summary>
    /// The account a service runs under. Here the services run as the user who starts them, so
    /// nothing of it is registered.
    /// </summary>
    public class ServiceProcessInstaller : ComponentInstaller
    {
        public ServiceAccount Account { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public override void CopyFromComponent(IComponent component)
        {
        }
    }

    public class ServiceInstaller : ComponentInstaller
    {
        public string ServiceName { get; set; }

        public ServiceStartMode StartType { get; set; }

        public bool DelayedAutoStart { get; set; }

        public string[] ServicesDependedOn { get; set; } = new string[0];

        public override void CopyFromComponent(IComponent component)
        {
            ServiceName = ((ServiceBase)component).ServiceName;
        }

        /// <summary>
        /// The program is the one installutil installs: the context parameter assemblypath.
        /// </summary>
        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ServiceController.RegistryPath + "\\" + ServiceName))
            {
                // Mono's registry keeps key names in lower case only: the name as written is kept here.
                key.SetValue("ServiceName", ServiceName);
                key.SetValue("ImagePath", Context.Parameters["assemblypath"]);
                key.SetValue("DisplayName", ServiceName);
                key.SetValue("DependOnService", ServicesDependedOn, RegistryValueKind.MultiString);
                key.SetValue("Start", (int)StartType);
                key.SetValue("DelayedAutostart", DelayedAutoStart ? 1 : 0);
                // Mono writes registry changes out later; other processes read them at once.
                key.Flush();
            }
        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
            Remove();
        }

        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);
            Remove();
        }

        private void Remove()
        {
            var controller = new ServiceController(ServiceName);
            if (controller.CanStop)
            {
                controller.Stop();
                controller.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
            }
            Registry.LocalMachine.DeleteSubKeyTree(ServiceController.RegistryPath + "\\" + ServiceName, false);
        }
    }
}
