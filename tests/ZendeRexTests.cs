using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using Xunit;
using ZendeRex;

namespace Backend.Tests
{
    /// <summary>
    /// ZendeRex's update logic through ServerUpdater (no window) against a local update server and
    /// the SQL Server stand-in.
    /// </summary>
    [Collection("registry")]
    public class ZendeRexTests : IDisposable, IClassFixture<SqlServerStandIn>
    {
        private readonly UpdateServer m_server = new UpdateServer();
        /// <summary>
        /// ZendeRex downloads into a "download" folder beside the ServerUpdater assembly, so the
        /// tests check files and extracted content there.
        /// </summary>
        private readonly string m_downloadDir = Path.Combine(Path.GetDirectoryName(typeof(ServerUpdater).Assembly.Location), "download");
        private readonly StringBuilder m_log = new StringBuilder();

        public ZendeRexTests()
        {
            if (Directory.Exists(m_downloadDir))
            {
                Directory.Delete(m_downloadDir, true);
            }
            UpdateServer.SetRegistry("updateUrl", m_server.Url + "mneoversion.xml");
        }

        public void Dispose()
        {
            m_server.Dispose();
        }

        /// <summary>A lookup with the updates 1 to 3; update 2 is served as ZendeRex_26_2_0_0.zip.</summary>
        private void WriteLookup(string md5)
        {
            m_server.AddFile("mneo_server_version_26.xml",
                "<DorroLorLookup>" +
                "<DorroLor updateID=\"1\"><version>26.1.0.0</version><md5>00</md5><url>" + m_server.Url + "ZendeRex_26_1_0_0.zip</url></DorroLor>" +
                "<DorroLor updateID=\"2\"><version>26.2.0.0</version><md5>" + md5 + "</md5><url>" + m_server.Url + "ZendeRex_26_2_0_0.zip</url></DorroLor>" +
                "<DorroLor updateID=\"3\"><version>26.3.0.0</version><md5>00</md5><url>" + m_server.Url + "ZendeRex_26_3_0_0.zip</url></DorroLor>" +
                "</DorroLorLookup>");
        }

        /// <summary>Serves the update 26.2.0.0 as a zip with a database script and the setup; returns its MD5.</summary>
        private string ServeUpdateZip(string script, string additionalScript = null)
        {
            // The zip is saved in the server's folder, so it is served at the url the lookup gives
            // for update 2.
            string path = Path.Combine(m_server.Folder, "ZendeRex_26_2_0_0.zip");
            using (var zip = new Ionic.Zip.ZipFile())
            {
                zip.AddEntry("DB/mneo_db_script_26_2_0_0.sql", script);
                if (additionalScript != null)
                    zip.AddEntry("DB/mneo_db_script_26_2_0_0.sql_1", additionalScript);
                zip.AddEntry("Server/setup.exe", "setup");
                zip.Save(path);
            }
            // The MD5 is taken from the saved file, so it matches the bytes the updater downloads.
            return UpdateServer.Md5(path);
        }

        private ServerUpdater NewUpdater(string installedVersion)
        {
            var updater = new ServerUpdater();
            // Every message is collected, so asserts can show it on failure and search it for
            // expected texts.
            updater.LogMsgEvent += (sender, msg, append) => { lock (m_log) { m_log.AppendLine(msg); } };
            updater.InstalledServerVersion = Version.Parse(installedVersion);
            return updater;
        }

        [Fact]
        public void LookupGivesTheNextVersionAndWhetherMoreUpdatesFollow()
        {
            WriteLookup("00");
            bool moreUpdates;

            Assert.Equal(new Version(26, 2, 0, 0), NewUpdater("26.1.0.0").DownloadServerVersionLookup(out moreUpdates));
            Assert.True(moreUpdates);

            Assert.Equal(new Version(26, 3, 0, 0), NewUpdater("26.2.0.0").DownloadServerVersionLookup(out moreUpdates));
            Assert.False(moreUpdates);

            Assert.Null(NewUpdater("26.3.0.0").DownloadServerVersionLookup(out moreUpdates));
            Assert.False(moreUpdates);

            Assert.Null(NewUpdater("25.0.0.0").DownloadServerVersionLookup(out moreUpdates));
            Assert.False(moreUpdates);
            // The lookup file stays in the download folder even when no update applies.
            Assert.True(File.Exists(Path.Combine(m_downloadDir, "mneo_server_version_26.xml")));
        }

        [Fact]
        public void DownloadPassesTheMd5CheckAndUnzips()
        {
            WriteLookup(ServeUpdateZip("SELECT 1;"));
            ServerUpdater updater = NewUpdater("26.1.0.0");
            bool moreUpdates;
            updater.DownloadServerVersionLookup(out moreUpdates);

            bool md5Valid;
            Assert.True(updater.DownloadRecommendedVersion(out md5Valid), m_log.ToString());
            Assert.True(md5Valid);
            Assert.True(File.Exists(Path.Combine(m_downloadDir, "ZendeRex_26_2_0_0.zip")));

            Assert.True(updater.UnzipRecommendedVersion(), m_log.ToString());
            string extracted = Path.Combine(m_downloadDir, "ZendeRex_26_2_0_0");
            Assert.Equal("SELECT 1;", File.ReadAllText(Path.Combine(extracted, "DB", "mneo_db_script_26_2_0_0.sql")));
            Assert.True(File.Exists(Path.Combine(extracted, "Server", "setup.exe")));
        }

        [Fact]
        public void WrongMd5IsReported()
        {
            ServeUpdateZip("SELECT 1;");
            WriteLookup("0123456789abcdef0123456789abcdef");
            ServerUpdater updater = NewUpdater("26.1.0.0");
            bool moreUpdates;
            updater.DownloadServerVersionLookup(out moreUpdates);

            bool md5Valid;
            Assert.True(updater.DownloadRecommendedVersion(out md5Valid), m_log.ToString());
            Assert.False(md5Valid);
        }

        [Fact]
        public void BrokenArchiveDoesNotUnzip()
        {
            // The file isn't a zip but its md5 matches. The download passes, and only unpacking
            // fails.
            string md5 = m_server.AddFile("ZendeRex_26_2_0_0.zip", "no zip");
            WriteLookup(md5);
            ServerUpdater updater = NewUpdater("26.1.0.0");
            bool moreUpdates;
            updater.DownloadServerVersionLookup(out moreUpdates);
            bool md5Valid;
            Assert.True(updater.DownloadRecommendedVersion(out md5Valid));
            Assert.True(md5Valid);

            Assert.False(updater.UnzipRecommendedVersion());
            Assert.Contains("Fehler beim Enpacken der neuen MivoVan-Serverversion.", m_log.ToString());
        }

        /// <summary>A new database on the stand-in, made the way SetupMivoVanDB makes MNeoDB.</summary>
        private static string CreateDatabase()
        {
            string dir = SqlServerStandIn.TempFolder(), name = "zr" + Guid.NewGuid().ToString("N"), error;
            Assert.True(SetupMivoVanDB.Functions.CreateDB(name, dir, dir, SqlServerStandIn.Master, out error), error);
            return name;
        }

        /// <summary>An updater at 26.1.0.0 that has downloaded and unpacked the update 26.2.0.0, for the given database.</summary>
        private ServerUpdater UnzippedUpdate(string database, string script, string additionalScript = null)
        {
            WriteLookup(ServeUpdateZip(script, additionalScript));
            ServerUpdater updater = NewUpdater("26.1.0.0");
            bool moreUpdates, md5Valid;
            // Each step is asserted with the log as message, so a failure in setup shows its
            // cause.
            Assert.True(updater.DownloadServerVersionLookup(out moreUpdates) != null, m_log.ToString());
            Assert.True(updater.DownloadRecommendedVersion(out md5Valid) && md5Valid, m_log.ToString());
            Assert.True(updater.UnzipRecommendedVersion(), m_log.ToString());
            // Scripts and backup run against the test's own database, not master.
            updater.DbStringBuilder = new SqlConnectionStringBuilder(SqlServerStandIn.Database(database));
            return updater;
        }

        /// <summary>The texts of tbl_zenderex's rows, joined with |.</summary>
        private static string Texts(string database)
        {
            using (var con = new SqlConnection(SqlServerStandIn.Database(database)))
            {
                con.Open();
                var texts = new List<string>();
                using (SqlDataReader reader = new SqlCommand("SELECT text FROM tbl_zenderex ORDER BY id", con).ExecuteReader())
                {
                    while (reader.Read())
                        texts.Add(reader.GetString(0));
                }
                return string.Join("|", texts);
            }
        }

        /// <summary>
        /// Statements are separated by GO lines. The first script creates the table that the second
        /// script inserts into.
        /// </summary>
        private const string Script =
            "CREATE TABLE tbl_zenderex (id int IDENTITY(1,1) NOT NULL PRIMARY KEY, text nvarchar(50) NULL);\nGO\n" +
            "INSERT INTO tbl_zenderex (text) VALUES ('26.2.0.0');\nGO\n";

        [Fact]
        public void FullAccessCheckWithTheCredentialsFromTheRegistry()
        {
            // InitDbStringBuilder reads this registry value. The user "sa" asserted below comes
            // from it.
            UpdateServer.SetRegistry("connectionString", SqlServerStandIn.Master);
            ServerUpdater updater = NewUpdater("26.1.0.0");
            bool connectionOK;

            // EnterValidDbRoot: the connection string from the registry, the password as entered
            updater.InitDbStringBuilder();
            Assert.Equal("sa", updater.DbStringBuilder.UserID);
            Assert.True(updater.ValidateFullDbAccess(out connectionOK), m_log.ToString());
            Assert.True(connectionOK);

            // Only the password in the builder is changed; the user stays "sa". The login must
            // fail and the SQL Server message must reach the log.
            updater.DbStringBuilder.Password = "wrong";
            Assert.False(updater.ValidateFullDbAccess(out connectionOK));
            Assert.False(connectionOK);
            Assert.Contains("Login failed for user 'sa'.", m_log.ToString());
        }

        [Fact]
        public void BackupWritesTheBackupFile()
        {
            string database = CreateDatabase();
            ServerUpdater updater = UnzippedUpdate(database, Script);

            Assert.True(updater.BackupDB(), m_log.ToString());
            // The backup goes into the download folder, named as the database, "_", something,
            // then ".bak".
            Assert.StartsWith(Path.Combine(m_downloadDir, database + "_"), updater.BackupFile);
            Assert.EndsWith(".bak", updater.BackupFile);
            Assert.True(new FileInfo(updater.BackupFile).Length > 0);
        }

        [Fact]
        public void UpdateScriptsRunInOneTransaction()
        {
            Assert.True(Environment.GetEnvironmentVariable("MONO_IOMAP") == "all", "UpdateDB joins paths with backslashes: run the tests with MONO_IOMAP=all");
            string database = CreateDatabase();
            // A line of a statement that ends in GO is no batch end.
            ServerUpdater updater = UnzippedUpdate(database, Script, "INSERT INTO tbl_zenderex (text) VALUES ('Chicago\nSAN DIEGO\n');\nGO\n");

            Assert.True(updater.UpdateDB(), m_log.ToString());
            // Rows come back by id, in insert order: the first script's row, then the second's.
            // The newlines are stored as data.
            Assert.Equal("26.2.0.0|Chicago\nSAN DIEGO\n", Texts(database));
        }

        [Fact]
        public void FailingUpdateScriptIsRolledBack()
        {
            Assert.True(Environment.GetEnvironmentVariable("MONO_IOMAP") == "all", "UpdateDB joins paths with backslashes: run the tests with MONO_IOMAP=all");
            string database = CreateDatabase();
            ServerUpdater updater = UnzippedUpdate(database, Script, "INSERT INTO tbl_missing (text) VALUES ('fails');\nGO\n");

            // The second script fails. Both scripts share one transaction, so the first script's
            // table must not survive.
            Assert.False(updater.UpdateDB());
            Assert.Contains("Fehler bei der Aktualisierung der Datenbank.", m_log.ToString());
            Assert.Contains("tbl_missing", m_log.ToString());
            // the table the first script made is gone with the rollback
            SqlException x = Assert.Throws<SqlException>(() => Texts(database));
            Assert.Equal(208, x.Number);
        }
    }
}
