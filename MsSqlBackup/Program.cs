/*
 * Backs up one SQL Server database to a timestamped .bak file using settings read from an ini file
 * beside the executable, then reports the outcome by mail. Main parses the ini into static fields,
 * starts an SMO backup, and blocks until it finishes. The Complete handler verifies the file,
 * optionally deletes other .bak files, and sends the mail. All steps share static state: Info
 * builds up the mail body, while Subject and Success are set by the handler. Success decides the
 * process exit code.
 */
using System;
using Microsoft.Data.SqlClient;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Reflection;

using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;

namespace MsSqlBackup
{
    class Program
    {
        /// <summary>
        /// Resolved against the executing assembly's folder, so the ini is found no matter what the
        /// working directory is.
        /// </summary>
        static string IniPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "mssqlbackup.ini");
        /// <summary>
        /// The settings fields below stay null when their key is missing from the ini.
        /// </summary>
        static string BackupDir;
        static string Server;
        static string DataBase;
        static string User;
        static string Password;

        static string SmtpServer;
        static string SmtpUser;
        static string SmtpPassword;
        static string SmtpAddress;
        static string MailTo;

        /// <summary>
        /// Set in Main. VerifyBackup reads it to pick the file to check, and the cleanup loop reads
        /// it to spare the file just written.
        /// </summary>
        static string backupFile;

        /// <summary>
        /// Becomes true only via an autodeletebackups value that bool.Parse accepts; any other
        /// value throws into Main's catch.
        /// </summary>
        static bool DeleteOldBackups = false;

        /// <summary>
        /// Subject stays empty when Main fails before the Complete handler runs, so that failure
        /// mail is sent without a subject.
        /// </summary>
        static string Info = string.Empty;
        static string Subject = string.Empty;
        static bool Success = false;

        /// <summary>
        /// Kept static so VerifyBackup can open a second connection with the same settings Main
        /// used.
        /// </summary>
        static SqlConnectionStringBuilder m_builder = new SqlConnectionStringBuilder();

        static int Main(string[] args)
        {
            ServerConnection Connection = null;
            try
            {
                using (TextReader txtRead = File.OpenText(IniPath))
                {
                    string fileLine = null;
                    while ((fileLine = txtRead.ReadLine()) != null)
                    {
                        // The value is the text between the first and last double quote, trimmed:
                        // for server = " db01 " it yields db01.
                        int start = (fileLine.IndexOf("\""))+1;
                        int end = fileLine.LastIndexOf("\"");
                        if (start != -1 && end != -1)
                        {
                            string sub = fileLine.Substring(start, end - start).Trim();
                            // Keys are matched by prefix on the lowercased, trimmed line, so text
                            // after the key name before the quote does not matter.
                            if (fileLine.ToLower().Trim().StartsWith("backupdir"))
                            {
                                BackupDir = sub;
                            }
                            else if (fileLine.ToLower().Trim().StartsWith("server"))
                            {
                                Server = sub;
                            }
                            else if (fileLine.ToLower().Trim().StartsWith("database"))
                            {
                                DataBase = sub;
                            }
                            else if (fileLine.ToLower().Trim().StartsWith("user"))
                            {
                                User = sub;
                            }
                            else if (fileLine.ToLower().Trim().StartsWith("password"))
                            {
                                Password = sub;
                            }
                            else if (fileLine.ToLower().Trim().StartsWith("smtpserver"))
                            {
                                SmtpServer = sub;
                            }
                            else if (fileLine.ToLower().Trim().StartsWith("smtpuser"))
                            {
                                SmtpUser = sub;
                            }
                            else if (fileLine.ToLower().Trim().StartsWith("smtppassword"))
                            {
                                SmtpPassword = sub;
                            }
                            else if (fileLine.ToLower().Trim().StartsWith("smtpaddress"))
                            {
                                SmtpAddress = sub;
                            }
                            else if (fileLine.ToLower().Trim().StartsWith("mailto"))
                            {
                                MailTo = sub;
                            }
                            else if (fileLine.ToLower().Trim().StartsWith("autodeletebackups"))
                            {
                                DeleteOldBackups = bool.Parse(sub);
                            }
                        }
                    }
                    txtRead.Close();
                }

                Backup bkpDatabase = new Backup();
                bkpDatabase.CompressionOption = BackupCompressionOptions.Default;
                bkpDatabase.Action = BackupActionType.Database;
                bkpDatabase.Database = DataBase;
                // The name is the database name plus a yyMMdd_HH-mm-ss timestamp, so names differ
                // only when runs start in different seconds.
                backupFile = Path.Combine(BackupDir, DataBase + "_" + DateTime.Now.ToString("yyMMdd_HH-mm-ss") + ".bak");
                BackupDeviceItem bkpDevice = new BackupDeviceItem(backupFile, DeviceType.File);
                bkpDatabase.Devices.Add(bkpDevice);

                m_builder = new SqlConnectionStringBuilder();
                m_builder.DataSource = Server;
                m_builder.InitialCatalog = DataBase;
                m_builder.UserID = User;
                m_builder.Password = Password;
                // Sets UserID and Password, so the connection uses SQL Server authentication with
                // the ini credentials.
                Connection = new ServerConnection(new SqlConnection(m_builder.ToString()));

                Server SQLServer = new Server(Connection);

                // The handlers are attached before SqlBackupAsync so that no completion or
                // progress event is missed.
                bkpDatabase.Complete += new ServerMessageEventHandler(bkpDatabase_Complete);
                bkpDatabase.PercentComplete += new PercentCompleteEventHandler(bkpDatabase_PercentComplete);
                bkpDatabase.Information += new ServerMessageEventHandler(bkpDatabase_Information);

                bkpDatabase.SqlBackupAsync(SQLServer);
                // Blocks until the backup ends, so Main does not return before the Complete
                // handler has verified the file and sent the mail.
                bkpDatabase.Wait();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                // Any failure in parsing, connecting or starting the backup is mailed here;
                // Success stays false, so the exit code is 1.
                Info += ex.Message;
                SendMail();
            }
            finally
            {
                // Connection is null if the exception came before it was created, and it is
                // disconnected only when it is open.
                if (Connection != null)
                {
                    if (Connection.IsOpen)
                    {
                        Connection.Disconnect();
                    }
                }
            }
            // Returns 0 only when the Complete handler saw no error and verification passed.
            return Success == true ? 0 : 1;
        }

        static void bkpDatabase_Information(object sender, ServerMessageEventArgs e)
        {
            // Server informational messages are appended line by line to the mail body.
            Info += e.Error.Message + Environment.NewLine;
            Console.WriteLine("Backupinformation: " + e.Error.Message);
        }

        static void bkpDatabase_PercentComplete(object sender, PercentCompleteEventArgs e)
        {
            Console.WriteLine("Forstschritt: " + e.Percent.ToString() + "%");
        }

        static void bkpDatabase_Complete(object sender, ServerMessageEventArgs e)
        {
            // A message with a nonzero severity class counts as failure; a class-0 message still
            // takes the success branch, and its text is added to the body.
            if (e.Error != null && e.Error.Class != 0)
            {
                Info += ("Backup fehlgeschlagen." + Environment.NewLine + e.Error.Message);
                Console.WriteLine("Backup fehlgeschlagen." + Environment.NewLine + e.Error.Message);
                Subject = "MivoVan Backup fehlgeschlagen";
            }
            else
            {
                // Success comes from reading back the new file, not from the backup completing, so
                // a file that fails verification gives exit code 1.
                Success = VerifyBackup();
                string message = e.Error != null ? e.Error.Message : string.Empty;
                Info += ("Backup erfolgreich." + Environment.NewLine + message);
                Console.WriteLine("Backup erfolgreich." + Environment.NewLine + message);
                Subject = "MivoVan Backup erfolgreich";

                // Old files are removed only after the new backup has been verified.
                if (DeleteOldBackups && Success)
                {
                    string[] files = Directory.GetFiles(BackupDir);
                    for (int i = files.Length - 1; i >= 0; i--)
                    {
                        // Deletes every .bak file in BackupDir except the one just written, so
                        // only the newest backup is kept.
                        if (files[i].EndsWith(".bak") && files[i] != backupFile)
                        {
                            try
                            {
                                File.Delete(files[i]);
                            }
                            catch (Exception ex)
                            {
                                // A file that cannot be deleted is noted in the mail and the loop
                                // goes on with the rest.
                                Info += "Backup konnte nicht gelöscht werden" + Environment.NewLine + ex.Message + Environment.NewLine;
                            }
                        }
                    }
                }
            }

            // Runs in both branches, so every completed backup produces a mail.
            SendMail();
        }

        static bool VerifyBackup()
        {
            // Opens its own connection from m_builder and closes it right after the verify call.
            Server server = new Server(new ServerConnection(new SqlConnection(m_builder.ToString())));
            Restore restore = new Restore();
            restore.Devices.AddDevice(backupFile, DeviceType.File);
            string errorMessage;
            // SqlVerify checks that the backup set on the file can be read without restoring it,
            // and returns the reason when it cannot.
            bool backupOK = restore.SqlVerify(server, out errorMessage);
            server.ConnectionContext.Disconnect();
            if (!backupOK)
            {
                Info += (errorMessage + Environment.NewLine);
                return backupOK;
            }
            Info += ("Backup file successfully verified." + Environment.NewLine);
            return backupOK;
        }

        static void SendMail()
        {
            // Without recipients no mail is sent, and the outcome appears only on the console and
            // in the exit code.
            if (string.IsNullOrEmpty(MailTo))
            {
                return;
            }
            try
            {
                MailMessage message = new MailMessage();
                if (!MailTo.Contains(";"))
                {
                    message.To.Add(MailTo);
                }
                else
                {
                    // Semicolon-separated recipients are split, empty entries are dropped and each
                    // address is trimmed.
                    string[] to = MailTo.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string recipient in to)
                    {
                        message.To.Add(recipient.Trim());
                    }
                }
                MailAddress from = new MailAddress(SmtpAddress);
                message.From = from;
                message.Subject = Subject;
                message.Body = Info;
                SmtpClient client = new SmtpClient(SmtpServer);
                NetworkCredential cred = new NetworkCredential(SmtpUser, SmtpPassword);
                client.Credentials = cred;
                client.Send(message);
                client.Dispose();
                message.Dispose();
            }
            catch (Exception ex)
            {
                // Mail failures are only printed and never change the exit code.
                Console.WriteLine(ex.ToString());
            }
        }
    }
}
