using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace QuaraVia
{
    /// <summary>
    /// The backup plan: a daily task of the Windows task scheduler (command schtasks) that runs
    /// the install folder's MsSqlBackup, which reads mssqlbackup.ini beside it.
    /// </summary>
    public class MNeoBackupHelper
    {
        public const string TaskName = "MivoVanBackup";

        /// <summary>
        /// The keys MsSqlBackup reads, in the order the ini file lists them.
        /// </summary>
        public static readonly string[] IniKeys = { "backupdir", "server", "database", "user", "password", "smtpserver", "smtpuser", "smtppassword", "smtpaddress", "mailto", "autodeletebackups" };

        /// <summary>
        /// MsSqlBackup in the install folder (the registry's Path), or null when the server is not
        /// installed.
        /// </summary>
        public string GetBackupProgramPath()
        {
            string installDir = WSControllerForm.GetRegistryValue("MivoVanLicenseService", "Path");
            if (string.IsNullOrEmpty(installDir))
            {
                return null;
            }
            string program = Path.Combine(Path.Combine(installDir, "MsSqlBackup"), "MsSqlBackup");
            return File.Exists(program + ".exe") ? program + ".exe" : program;
        }

        public string GetIniPath()
        {
            string program = GetBackupProgramPath();
            return program == null ? null : Path.Combine(Path.GetDirectoryName(program), "mssqlbackup.ini");
        }

        /// <summary>
        /// The scheduler's description of the backup task, or null when there is none.
        /// </summary>
        public string GetMivoVanBackupTask()
        {
            string output;
            try
            {
                return runSchtasks("/Query /TN " + TaskName, out output) == 0 ? output : null;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Creates the daily task, or replaces it (/F), for the given start time ("HH:mm").
        /// </summary>
        public bool CreateTask(string startTime)
        {
            string output;
            try
            {
                if (runSchtasks("/Create /F /TN " + TaskName + " /TR \"" + GetBackupProgramPath() + "\" /SC DAILY /ST " + startTime, out output) == 0)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                output = e.Message;
            }
            MessageBox.Show("Der Backup-Plan konnte nicht angelegt werden." + Environment.NewLine + output, "Backup-Plan", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        /// <summary>
        /// Opens the backup dialog for the plan; newTask only chooses its title.
        /// </summary>
        public void EditTask(bool newTask, IWin32Window owner)
        {
            using (CreateBackupTask cbt = new CreateBackupTask(this))
            {
                cbt.Text = newTask ? "Backup-Plan erstellen" : "Backup-Plan bearbeiten";
                cbt.ShowDialog(owner);
            }
        }

        public void DeleteMivoVanTask()
        {
            string output;
            try
            {
                if (runSchtasks("/Delete /TN " + TaskName + " /F", out output) == 0)
                {
                    return;
                }
            }
            catch (Exception e)
            {
                output = e.Message;
            }
            MessageBox.Show("Der Backup-Plan konnte nicht gelöscht werden." + Environment.NewLine + output, "Backup-Plan", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// The task's start time as the scheduler shows it ("HH:mm"), or null.
        /// </summary>
        public string GetTaskStartTime()
        {
            string task = GetMivoVanBackupTask();
            Match m = task == null ? Match.Empty : Regex.Match(task, @"\b(\d{2}:\d{2})(:\d{2})?\b");
            return m.Success ? m.Groups[1].Value : null;
        }

        /// <summary>
        /// The ini's values by key (lines of the form key = "value"); empty when there is no file.
        /// </summary>
        public Dictionary<string, string> ReadIni()
        {
            var values = new Dictionary<string, string>();
            string ini = GetIniPath();
            if (ini != null && File.Exists(ini))
            {
                foreach (string line in File.ReadAllLines(ini))
                {
                    int eq = line.IndexOf('=');
                    int start = line.IndexOf('"') + 1;
                    int end = line.LastIndexOf('"');
                    if (eq > 0 && start > 0 && end >= start)
                    {
                        values[line.Substring(0, eq).Trim().ToLower()] = line.Substring(start, end - start);
                    }
                }
            }
            return values;
        }

        public void WriteIni(Dictionary<string, string> values)
        {
            using (StreamWriter sw = new StreamWriter(GetIniPath(), false))
            {
                foreach (string key in IniKeys)
                {
                    string value;
                    values.TryGetValue(key, out value);
                    sw.WriteLine(key + " = \"" + value + "\"");
                }
            }
        }

        private int runSchtasks(string arguments, out string output)
        {
            ProcessStartInfo psi = new ProcessStartInfo("schtasks", arguments);
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            using (Process p = Process.Start(psi))
            {
                output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode;
            }
        }
    }
}
