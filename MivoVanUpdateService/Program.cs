/*
 * Hands one service instance to the service control manager.
 */
using System.ServiceProcess;

namespace MivoVanUpdateService
{
    static class Program
    {
        static void Main()
        {
            ServiceBase.Run(new MivoVanUpdateService());
        }

    }

}
