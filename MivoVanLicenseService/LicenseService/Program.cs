/*
 * Entry point: hands a single MivoVanLicenseService to the service control manager, and
 * ServiceBase.Run blocks while the service runs.
 */
using System.ServiceProcess;

namespace LicenseService
{
    static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			    { 
				    new MivoVanLicenseService() 
			    };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
