/*
 * Runs the built backup program end to end and checks what it leaves behind. RunBackup copies the
 * build output into a fresh folder, writes the ini the program reads from its own folder, starts
 * the program and waits for it. It returns the exit code together with the captured console text.
 * Each test first prepares the database and the backup folder, then wraps the run in a MailServer
 * so the report mail can be inspected. Both tests share one SqlServerStandIn fixture.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SetupMivoVanDB;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// MsSqlBackup run as the backup plan runs it: the program beside its mssqlbackup.ini, against
    /// the SQL Server stand-in, mailing its report to a local mail server.
    /// </summary>
    public class MsSqlBackupTests : IClassFixture<SqlServerStandIn>
    {
        /// <summary>Copies the built program to a new folder, writes its ini there and runs it.</summary>
        static int RunBackup(string database, string password, string backupDir, out string output)
        {
            // Two build output folders are tried, one relative to the test host and one under the
            // repository root. First throws when neither holds the dll, so the test fails before
            // anything is copied. GetFullPath resolves the ".." segments, so built is a clean
            // prefix of every path GetFiles returns.
            string built = new[]
            {
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "MsSqlBackup", "debug"),
                Path.Combine(SqlServerStandIn.RepoRoot, "MsSqlBackup", "bin", "Debug", "net10.0"),
            }.Select(Path.GetFullPath).First(d => File.Exists(Path.Combine(d, "MsSqlBackup.dll")));
            string dir = SqlServerStandIn.TempFolder();
            foreach (string file in Directory.GetFiles(built, "*", SearchOption.AllDirectories))
            {
                // Cutting built and its separator off each file gives the relative path, which is
                // appended to dir with no separator in between. This and the concatenations with
                // backupDir further down take TempFolder's result to end in a separator.
                string target = dir + file.Substring(built.Length + 1);
                // Nested folders of the build output are created before each copy, because
                // File.Copy does not create missing folders.
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            // Each value is written quoted, one per line. Mail goes to the local MailServer.
            // autodeletebackups is true so that the first test can expect the prepared old backup
            // to be removed.
            File.WriteAllText(Path.Combine(dir, "mssqlbackup.ini"),
                "backupdir = \"" + backupDir + "\"\n" +
                "server = \"127.0.0.1\\SQLEXPRESS\"\n" +
                "database = \"" + database + "\"\n" +
                "user = \"sa\"\n" +
                "password = \"" + password + "\"\n" +
                "smtpserver = \"127.0.0.1\"\n" +
                "smtpaddress = \"backup@localhost\"\n" +
                "mailto = \"admin@localhost\"\n" +
                "autodeletebackups = \"true\"\n");
            Process p = SqlServerStandIn.Run("dotnet", "MsSqlBackup.dll", dir);
            // Both streams are read to their end before waiting, so the child cannot stall on a
            // full pipe. A run longer than two minutes fails the assertion instead of hanging the
            // test.
            output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
            Assert.True(p.WaitForExit(120000));
            return p.ExitCode;
        }

        [Fact]
        public void BackupIsVerifiedOldBackupsDeletedAndReportMailed()
        {
            // A letter followed by a GUID in "N" format (32 hex digits, no hyphens) gives a
            // database name that no other run uses.
            string dataDir = SqlServerStandIn.TempFolder(), backupDir = SqlServerStandIn.TempFolder(), name = "b" + Guid.NewGuid().ToString("N"), error;
            Assert.True(Functions.CreateDB(name, dataDir, dataDir, SqlServerStandIn.Master, out error), error);
            // The lower-case .bak file is expected to be deleted and the upper-case .BAK file
            // kept, which shows that deletion matches the extension with case.
            File.WriteAllText(backupDir + "old.bak", "");
            File.WriteAllText(backupDir + "kept.BAK", "");
            using (var mail = new MailServer())
            {
                string output;
                Assert.True(RunBackup(name, "<sa-password>", backupDir, out output) == 0, output);
                // The wildcard pattern may match regardless of case, so EndsWith keeps only
                // lower-case names. Single then proves that old.bak is gone and exactly one new
                // backup exists.
                string[] backups = Directory.GetFiles(backupDir, "*.bak").Where(f => f.EndsWith(".bak")).ToArray();
                Assert.Single(backups);
                Assert.StartsWith(backupDir + name + "_", backups[0]);
                // The backup written by the server is read as text and must name the database it
                // came from.
                Assert.Contains("-- database: " + name, File.ReadAllText(backups[0]));
                Assert.True(File.Exists(backupDir + "kept.BAK"));
                Assert.Contains("Forstschritt: 100%", output);
                string received = mail.Received;
                Assert.Contains("Subject: MivoVan Backup erfolgreich", received);
                Assert.Contains("Backup file successfully verified.", received);
            }
        }

        [Fact]
        public void WrongPasswordIsMailedAndExitsOne()
        {
            string backupDir = SqlServerStandIn.TempFolder();
            using (var mail = new MailServer())
            {
                string output;
                // The program must exit with 1 and leave the backup folder empty.
                Assert.Equal(1, RunBackup("master", "wrong", backupDir, out output));
                Assert.Empty(Directory.GetFiles(backupDir));
                // the mail holds SMO's message, the console the whole chain down to the server's refusal
                Assert.Contains("Backup failed for Server '127.0.0.1\\SQLEXPRESS'.", mail.Received);
                Assert.Contains("Login failed for user 'sa'.", output);
            }
        }
    }
}
