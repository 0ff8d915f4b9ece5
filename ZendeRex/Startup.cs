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
            bool isAppRunning = true;
            if (processes != null)
            {
                if (processes.Length > 1)
                    isAppRunning = false;
            }

            if (isAppRunning) // load the aplication if the process not exist or is the only one running.
            {
                App sciptApp = new App();
                sciptApp.MainWindow = new MainWindow();
                sciptApp.MainWindow.Show();
                sciptApp.Run();
            }
        }
    }
}
