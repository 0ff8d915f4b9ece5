using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WPF = System.Windows.Controls;

namespace ZendeRex
{
    internal class Startup
    {
        [STAThread]
        static void Main()
        {
            // check only once per desktop session if the application is already running using Process class
            int sessionId = Process.GetCurrentProcess().SessionId;
            Process[] processes = Process.GetProcessesByName("ZendeRex").Where(p => p.SessionId == sessionId).ToArray();
            bool isOnlyInstance = true;
            if (processes != null)
            {
                if (processes.Length > 1)
                    isOnlyInstance = false;
            }

            if (isOnlyInstance) // load the aplication if the process not exist or is the only one running.
            {
                App app = new App();
                app.MainWindow = new MainWindow();
                app.MainWindow.Show();
                app.Run();
            }
        }
    }
}
