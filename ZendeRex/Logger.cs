using System;
using System.Reflection;
using System.IO;

namespace ZendeRex
{
    public class Logger
    {
        // object to lock resources
        private static object thisLock = new object();
        
        // path of logfile
        private static string location = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "mneo_serverupdate.log");

        // size of log file max allowed
        private static int maxLogFileSizeKb = 500;

        //public methods
        public void writeLine(string line)
        {
            // one lock for every logger: the size check, the move and the append go together
            lock (thisLock)
            {
                try
                {
                    TextWriter tw = null;

                    // Create a file to write to if it not allready exist.
                    if (!File.Exists(location))
                    {
                        tw = File.CreateText(location);
                        tw.Close();
                    }

                    // Check file size.
                    FileInfo file = new FileInfo(location);
                    if (file.Length > maxLogFileSizeKb * 1024)
                    {
                        // Move the old file.
                        try
                        {
                            lock (thisLock)
                            {
                                if (File.Exists(location.Replace(".log", ".bak")))
                                    File.Delete(location.Replace(".log", ".bak"));
                                File.Move(location, location.Replace(".log", ".bak"));
                                tw = File.CreateText(location);
                                tw.Close();
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }

                    tw = TextWriter.Synchronized(File.AppendText(location));

                    // Write to the file.
                    tw.WriteLine(DateTime.Now.ToString() + ": " + line);

                    // Close the stream.
                    tw.Close();
                }
                catch (Exception)
                {
                    // no error to end user!
                }
            }
        }
    }
}
