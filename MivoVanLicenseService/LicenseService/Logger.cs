/*
 * Appends timestamped lines to mneo_server.log beside the executing assembly. A static lock shared
 * by every Logger instance serializes the writers. Once the file passes 500 KB it is renamed to
 * mneo_server.bak, replacing any older backup, and a new empty log is started. Errors while
 * logging go to the Windows event log under the service's event source and are not thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace LicenseService
{
    public class Logger
    {
        private static string location = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "mneo_server.log");
        private static int maxLogFileSizeKb = 500;

        private static object thisLock = new object();

        public void writeLine(string line)
        {
            // one lock for every logger: the size check, the move and the append go together
            lock (thisLock)
            {
                try
                {
                    if (!File.Exists(location))
                        File.CreateText(location).Close();

                    FileInfo fi = new FileInfo(location);
                    // The limit in bytes is 500 * 1024 = 512000, so a file of 512001 bytes is
                    // rolled over before this line is written.
                    if (fi.Length > Logger.maxLogFileSizeKb * 1024)
                    {
                        try {
                            // move file
                            lock (thisLock)
                            {
                                if (File.Exists(location.Replace(".log", ".bak")))
                                    File.Delete(location.Replace(".log", ".bak"));
                                File.Move(location, location.Replace(".log", ".bak"));
                                File.CreateText(location).Close();
                            }
                        } catch (Exception e)
                        {
                            // A failed rollover still falls through to the append below.
                            EventLog.WriteEntry(MivoVanLicenseService.eventSource, "Logfile error: " + e.ToString());
                        }
                    }

                    var textWriter = File.AppendText(location);
                    var synchronizedTextWriter = TextWriter.Synchronized(textWriter);

                    // DateTime.Now.ToString() formats the timestamp in the current culture.
                    synchronizedTextWriter.WriteLine(DateTime.Now.ToString() + ": " + line);
                    synchronizedTextWriter.Close();
                }
                catch (Exception e)
                {
                    EventLog.WriteEntry(MivoVanLicenseService.eventSource, "Logfile error: " + e.ToString());
                }
            }
            }

    }
}
