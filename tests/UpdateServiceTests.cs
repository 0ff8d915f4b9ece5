using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The update service's client-update check through RalbeRen.Core against a local update
    /// server.
    /// </summary>
    [Collection("registry")]
    public class UpdateServiceTests : IDisposable
    {
        private readonly UpdateServer m_server = new UpdateServer();
        /// <summary>
        /// The download folder lies beside the RalbeRen.Core assembly, under its FileShareName; the
        /// tests look for client files and log.txt there.
        /// </summary>
        private readonly string m_downloadDir = Path.Combine(Path.GetDirectoryName(typeof(RalbeRen.Core).Assembly.Location), RalbeRen.Core.FileShareName);

        public UpdateServiceTests()
        {
            // xUnit builds a new instance for each test, so every test starts without a download
            // folder. Files or log lines left by another test can't satisfy its asserts.
            if (Directory.Exists(m_downloadDir))
            {
                Directory.Delete(m_downloadDir, true);
            }
            // The installed server version is 26.1.0.0. A lookup written for any other version
            // leaves the installed version without an entry.
            UpdateServer.SetRegistry("ServerVersion", "26.1.0.0");
            UpdateServer.SetRegistry("updateUrl", m_server.Url + "mneoversion.xml");
        }

        public void Dispose()
        {
            m_server.Dispose();
        }

        private void WriteLookup(string serverVersion, string clientMd5)
        {
            m_server.AddFile("mneo_server_version_26.xml",
                "<DorroLorLookup><DorroLor><version>" + serverVersion + "</version>" +
                "<allowedClientVersion md5=\"00\" url=\"" + m_server.Url + "MivoVanClient_26_0_0_1.exe\">26.0.0.1</allowedClientVersion>" +
                "<allowedClientVersion md5=\"" + clientMd5 + "\" url=\"" + m_server.Url + "MivoVanClient_26_0_1_0.exe\">26.0.1.0</allowedClientVersion>" +
                "</DorroLor></DorroLorLookup>");
        }

        private static bool RunServiceCheck()
        {
            var service = new MivoVanUpdateService.MivoVanUpdateService();
            // The method is non-public, so it is reached by reflection. If it is renamed,
            // GetMethod returns null and Invoke throws NullReferenceException.
            MethodInfo check = typeof(MivoVanUpdateService.MivoVanUpdateService).GetMethod("checkForClientUpdates", BindingFlags.Instance | BindingFlags.NonPublic);
            return (bool)check.Invoke(service, null);
        }

        [Fact]
        public void ServiceCheckDownloadsTheNewestAllowedClientAndRemovesOlderFiles()
        {
            string md5 = m_server.AddFile("MivoVanClient_26_0_1_0.exe", "client 26.0.1.0");
            WriteLookup("26.1.0.0", md5);
            Directory.CreateDirectory(m_downloadDir);
            // This older client must be gone after the check, leaving only the downloaded
            // 26.0.1.0.
            File.WriteAllText(Path.Combine(m_downloadDir, "MivoVanClient_25_9_0_0.exe"), "old client");

            Assert.True(RunServiceCheck());

            Assert.Equal(new[] { "MivoVanClient_26_0_1_0.exe" }, Array.ConvertAll(Directory.GetFiles(m_downloadDir, "*.exe"), Path.GetFileName));
            Assert.Equal(new Version(26, 0, 1, 0), new RalbeRen.Core(false).GetCurrentClientVersion());
            string log = File.ReadAllText(Path.Combine(m_downloadDir, "log.txt"));
            Assert.Contains("Installed Server Version found: 26.1.0.0", log);
            Assert.Contains("new client version successfully downloaded and validated.", log);

            // The same check again finds nothing newer.
            Assert.False(RunServiceCheck());
            // The log is read again because the second run adds its own line.
            Assert.Contains("no newer client version found.", File.ReadAllText(Path.Combine(m_downloadDir, "log.txt")));
        }

        [Fact]
        public void WrongMd5DeletesTheDownload()
        {
            m_server.AddFile("MivoVanClient_26_0_1_0.exe", "client 26.0.1.0");
            WriteLookup("26.1.0.0", "0123456789abcdef0123456789abcdef");
            var core = new RalbeRen.Core(true);
            Assert.Equal(new Version(26, 1, 0, 0), core.GetInstalledServerVersion());
            string md5;
            Version recommended = core.DownloadServerVersionLookup(out md5);
            Assert.Equal(new Version(26, 0, 1, 0), recommended);
            Assert.Equal("0123456789abcdef0123456789abcdef", md5);

            // The download doesn't match the md5 from the lookup. It must be deleted, so
            // afterwards there is no current client version.
            Assert.False(core.DownloadAndVerifyNewClient(recommended, true));
            Assert.False(File.Exists(Path.Combine(m_downloadDir, "MivoVanClient_26_0_1_0.exe")));
            Assert.Null(core.GetCurrentClientVersion());
        }

        [Fact]
        public void ServerVersionMissingFromTheLookupGivesNoClient()
        {
            WriteLookup("25.0.0.0", "00");
            var core = new RalbeRen.Core(true);
            // The installed version is read before the lookup is downloaded, in the same order as
            // in WrongMd5DeletesTheDownload.
            core.GetInstalledServerVersion();
            string md5;
            Assert.Null(core.DownloadServerVersionLookup(out md5));
            Assert.Null(md5);
            Assert.Contains("installed server version not found in lookup", File.ReadAllText(Path.Combine(m_downloadDir, "log.txt")));
        }
    }
}
