/*
 * Updates an installed server and its SQL Server database. It reads the installed version, the
 * update address and the connection string from the registry, and finds the next release in a
 * downloaded XML list. It then downloads, hash-checks and unpacks that release, backs up the
 * database, runs the upgrade scripts and starts the setup program. The steps share state through
 * fields, so order matters: GetInstalledServerVersion, DownloadServerVersionLookup,
 * DownloadRecommendedVersion, UnzipRecommendedVersion, then UpdateDB and InstallMsi, with
 * InitDbStringBuilder before any database call. Most failures are logged through LogMsgEvent and
 * returned as false or null; InstallMsi, KillEmAll and IsMinimumNET47 let exceptions through.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Threading;
using Microsoft.Win32;

namespace ZendeRex
{
    public class ServerUpdater
    {
        // installed server version
        private Version m_installedServerVersion = null;

        // registry-path
        private string m_registryPathLicenseServer = "Software\\MivoVanLicenseService";

        // key-pair file name
        private string m_serverVersionLookupFileName = "mneo_server_version_26.xml";

        // key-pair file object
        private XmlDocument m_serverVersionLookup = null;

        // Subdirectory of the application directory
        private string m_downloadDir = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "download");

        // values of recommended server version
        private Version m_recommendedServerVersion = null;
        /// <summary>
        /// Set together with m_recommendedServerVersion and m_recommendedServerUrl by
        /// DownloadServerVersionLookup. All three are reset to null at its start and on any error
        /// there.
        /// </summary>
        private string m_recommendedServerMd5 = null;
        private string m_recommendedServerUrl = null;

        // file paths off all scenarios
        private string m_downloadedFile = null;
        /// <summary>
        /// Set by BackupDB to the .bak path it asks the server to write.
        /// </summary>
        private string m_backupFile = null;
        /// <summary>
        /// Set by UnzipRecommendedVersion; UpdateDB, getAdditionalScripts and InstallMsi build
        /// their paths from it.
        /// </summary>
        private string m_extractFolder = null;

        // string builder for database
        private SqlConnectionStringBuilder m_dbStringBuilder = null;

        // color highlighting string
        private string m_waitString = ".";


        /// <summary>
        /// On a 64-bit OS the key is read under Wow6432Node, where Windows places registry keys
        /// written by 32-bit programs.
        /// </summary>
        public ServerUpdater()
        {
            // Windows-32/64-Unterscheidung
            if (Environment.Is64BitOperatingSystem)
            {
                m_registryPathLicenseServer = "Software\\Wow6432Node\\MivoVanLicenseService";
            }
        }


        public Version InstalledServerVersion
        {
            get { return m_installedServerVersion; }
            set { m_installedServerVersion = value; }
        }


        public string BackupFile
        {
            // Reads as an empty string rather than null until BackupDB has run.
            get { return m_backupFile ?? string.Empty; }
            set { m_backupFile = value; }
        }


        public SqlConnectionStringBuilder DbStringBuilder
        {
            get { return m_dbStringBuilder; }
            set { m_dbStringBuilder = value; }
        }


        /// <summary>
        /// Returns a version only when the registry holds a parseable ServerVersion string and a
        /// service with the expected name is registered; otherwise it returns null. The result is
        /// also kept in the field, because DownloadServerVersionLookup reads it from there.
        /// </summary>
        public Version GetInstalledServerVersion()
        {
            m_installedServerVersion = null;

            RegistryKey licenseRegKey = null;
            try
            {
                // The true argument opens the key for writing. If that access is refused, the
                // exception lands in the catch and the result is null.
                licenseRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(m_registryPathLicenseServer, true);

                if (licenseRegKey != null)
                {
                    object versionString = licenseRegKey.GetValue("ServerVersion", null);
                    if (versionString != null && versionString.GetType() == typeof(string))
                    {
                        // A malformed string leaves the field null. For example, "2.6.1" parses,
                        // while "2.6.x" does not.
                        Version.TryParse((string)versionString, out m_installedServerVersion);
                    }
                }

                // check if service is actually installed
                bool isInstalled = false;
                ServiceController[] services = ServiceController.GetServices(".");
                foreach (ServiceController sc in services)
                {
                    if (sc.ServiceName == "MivoVanLicenseService")
                    {
                        isInstalled = true;
                    }
                }
                // A registry value alone is not enough: without the service, the version is
                // dropped and the throw routes to the logging catch.
                if (!isInstalled)
                {
                    m_installedServerVersion = null;
                    throw new Exception("Der Serverdienst ist nicht installiert.");
                }

                if (m_installedServerVersion != null)
                {
                    LogMsg("Installierte Serverversion: " + m_installedServerVersion.ToString());
                }
            }
            catch (Exception x)
            {
                LogMsg("Installierte Serverversion konnte nicht ermittelt werden.", x);
                m_installedServerVersion = null;
            }
            finally
            {
                if (licenseRegKey != null) licenseRegKey.Close();
            }

            return m_installedServerVersion;
        }


        private string GetUpdateUrl()
        {
            string updateUrl = null;
            RegistryKey licenseRegKey = null;
            try
            {
                licenseRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(m_registryPathLicenseServer, true);

                if (licenseRegKey != null)
                {
                    object updateUrlObj = licenseRegKey.GetValue("updateUrl", null);
                    if (updateUrlObj != null && updateUrlObj.GetType() == typeof(string))
                    {
                        updateUrl = (string)updateUrlObj;
                        if (updateUrl.EndsWith("/mneoversion.xml"))
                            updateUrl = updateUrl.Replace("mneoversion.xml", string.Empty);
                        if (!updateUrl.EndsWith("/"))
                            updateUrl += "/";
                    }
                }
            }
            catch (Exception x)
            {
                LogMsg("GetUpdateUrl failed.", x);
                updateUrl = null;
            }
            finally
            {
                if (licenseRegKey != null) licenseRegKey.Close();
            }

            return updateUrl;
        }


        /// <summary>
        /// Recommends only the release directly after the installed one. The list entry whose
        /// version text equals the installed version gives its updateID, and the entry with that ID
        /// plus one is recommended. Example: installed version listed with updateID 7 makes entry 8
        /// the recommendation, and moreUpdates is true if any ID above 8 exists. Returns null when
        /// no installed version is known, no URL is configured, no next entry exists or any step
        /// throws.
        /// </summary>
        public Version DownloadServerVersionLookup(out bool moreUpdates)
        {
            moreUpdates = false;

            m_recommendedServerMd5 = null;
            m_recommendedServerVersion = null;
            m_recommendedServerUrl = null;

            try
            {
                if (m_installedServerVersion != null)
                {
                    string serverVersionLookupUrl = GetUpdateUrl();
                    if (!string.IsNullOrWhiteSpace(serverVersionLookupUrl))
                    {
                        serverVersionLookupUrl = serverVersionLookupUrl + m_serverVersionLookupFileName;
                        string fileOut = Path.Combine(m_downloadDir, m_serverVersionLookupFileName);
                        // Creating the folder does nothing when it already exists.
                        Directory.CreateDirectory(m_downloadDir);

                        WebClient client = new WebClient();
                        client.DownloadFile(serverVersionLookupUrl, fileOut);

                        // load downloaded xml
                        m_serverVersionLookup = new XmlDocument();
                        m_serverVersionLookup.Load(fileOut);

                        int nextUpdateID = getUpdateId(m_installedServerVersion) + 1;

                        if (isUpdateIDValid(nextUpdateID))
                        {
                            // In XPath 1.0 the > operator converts both sides to numbers, so
                            // updateID "10" counts as greater than '8' despite the quotes.
                            moreUpdates = greaterUpdateIdExists(nextUpdateID);
                            m_recommendedServerVersion = getServerVersionFromUpdateID(nextUpdateID);
                            m_recommendedServerMd5 = getMD5FromUpdateID(nextUpdateID);
                            m_recommendedServerUrl = getUrlFromUpdateID(nextUpdateID);
                        }
                    }
                }
            }
            catch (Exception x)
            {
                m_recommendedServerVersion = null;
                m_recommendedServerMd5 = null;
                m_recommendedServerUrl = null;

                LogMsg("Fehler beim Einlesen der Versionsliste", x);
            }

            return m_recommendedServerVersion;
        }


        private string getMD5FromUpdateID(int updateID)
        {
            // The = comparison here is on strings, so an attribute written "08" would not match ID
            // 8. If the entry has no md5 child, the indexer gives null and InnerText throws, which
            // DownloadServerVersionLookup catches.
            XmlNode n = m_serverVersionLookup.SelectSingleNode("/DorroLorLookup/DorroLor[@" + "updateID" + " = '" + updateID.ToString() + "']");
            if (n != null)
            {
                return n.SelectNodes("md5")[0].InnerText;
            }

            return null;
        }


        private string getUrlFromUpdateID(int updateID)
        {
            XmlNode n = m_serverVersionLookup.SelectSingleNode("/DorroLorLookup/DorroLor[@" + "updateID" + " = '" + updateID.ToString() + "']");
            if (n != null)
            {
                return n.SelectNodes("url")[0].InnerText;
            }

            return null;
        }


        private Version getServerVersionFromUpdateID(int updateID)
        {
            Version prodVersion = null;
            XmlNode n = m_serverVersionLookup.SelectSingleNode("/DorroLorLookup/DorroLor[@" + "updateID" + " = '" + updateID.ToString() + "']");
            if (n != null)
            {
                // Version.Parse throws on malformed text; the exception is handled by
                // DownloadServerVersionLookup.
                prodVersion = Version.Parse(n.SelectNodes("version")[0].InnerText);
            }

            return prodVersion;
        }


        private bool greaterUpdateIdExists(int updateID)
        {
            return (m_serverVersionLookup.SelectSingleNode("/DorroLorLookup/DorroLor[@" + "updateID" + " > '" + updateID.ToString() + "']") != null);
        }


        private bool isUpdateIDValid(int nextUpdateID)
        {
            return m_serverVersionLookup.SelectSingleNode("/DorroLorLookup/DorroLor[@" + "updateID" + " = '" + nextUpdateID.ToString() + "']") != null;
        }


        private int getUpdateId(Version installedServerVersion)
        {
            int updateID = -2;

            XmlNode n = m_serverVersionLookup.SelectSingleNode("/DorroLorLookup/DorroLor[version = '" + installedServerVersion.ToString() + "']");
            if (n != null)
            {
                // A missing or non-numeric updateID attribute throws here, which ends the lookup
                // in the caller's catch.
                updateID = int.Parse(n.Attributes["updateID"].InnerText);
            }

            return updateID;
        }


        /// <summary>
        /// Fires "LogMsg" -event
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="x"></param>
        /// <param name="append"></param>
        private void LogMsg(string msg, Exception x = null, bool append = false)
        {
            // Copying the delegate to a local keeps it from turning null between the check and the
            // call if a subscriber detaches.
            LogMsgHandler handler = LogMsgEvent;
            if (handler != null)
            {
                // The exception text follows the message without a separator. The append flag
                // reaches the handler unchanged; BackupDB uses it for progress dots.
                handler(this, msg + (x == null ? string.Empty : x.ToString()), append);
            }
        }


        /// <summary>
        /// Always starts from a new builder, so earlier edits are discarded. If the registry has no
        /// string value, the builder stays empty and the later connection attempt fails.
        /// </summary>
        internal void InitDbStringBuilder()
        {
            // init connection builder 
            m_dbStringBuilder = new SqlConnectionStringBuilder();

            try
            {
                // get connection string from Registry
                string licenseRegPath = "Software\\MivoVanLicenseService";
                if (Environment.Is64BitOperatingSystem)
                {
                    licenseRegPath = "Software\\Wow6432Node\\MivoVanLicenseService";
                }
                RegistryKey licenseRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(licenseRegPath, true);
                if (licenseRegKey != null)
                {
                    object connString = licenseRegKey.GetValue("connectionString", null);
                    if (connString != null && connString.GetType() == typeof(string))
                        m_dbStringBuilder.ConnectionString = (string)connString;
                    licenseRegKey.Close();
                }
            }
            catch (Exception x)
            {
                LogMsg("Datenbank-Zugangsdaten nicht in Registry gefunden.", x);
            }
        }


        /// <summary>
        /// The return value reports only whether the download finished. md5Valid separately reports
        /// whether the file's lowercase hex MD5 equals the list value exactly; the comparison is
        /// case-sensitive. If hashing fails, the hash is null and md5Valid stays false. A null URL
        /// from a failed lookup ends in the catch.
        /// </summary>
        internal bool DownloadRecommendedVersion(out bool md5Valid)
        {
            md5Valid = false;

            bool success = false;

            try
            {
                // The local name is the URL's last segment. For example, ".../srv_2_6_2.zip" is
                // saved as download\srv_2_6_2.zip.
                m_downloadedFile = Path.Combine(m_downloadDir, Path.GetFileName(m_recommendedServerUrl));
                WebClient client = new WebClient();

                client.DownloadFile(m_recommendedServerUrl, m_downloadedFile);

                success = true;

                // check md5 checksum
                string md5 = GetMNeoHashFromFile(m_downloadedFile);
                if (md5 == m_recommendedServerMd5)
                {
                    md5Valid = true;
                }
            }
            catch (Exception x)
            {
                LogMsg("Fehler beim Download der neuen MivoVan-Serverversion.", x);
            }

            return success;
        }


        internal bool UnzipRecommendedVersion()
        {
            // Four characters are cut off, so download\a.zip extracts to download\a. This relies
            // on the downloaded name ending in .zip.
            m_extractFolder = m_downloadedFile.Substring(0, m_downloadedFile.Length - ".zip".Length);

            return ExtractToFolder(m_downloadedFile, m_extractFolder);
        }


        /// <summary>
        /// metode to extract downloaded files to specified folder
        /// </summary>
        /// <param name="archive"></param>
        /// <param name="destinationFolder"></param>
        /// <returns></returns>
        public bool ExtractToFolder(string archive, string destinationFolder)
        {
            bool ret = false;

            try
            {
                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile(archive))
                {
                    // Existing files are overwritten, so extracting again into the same folder
                    // does not stop on conflicts.
                    zip.ExtractAll(destinationFolder, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                }
                ret = true;
            }
            catch (Exception x)
            {
                LogMsg("Fehler beim Enpacken der neuen MivoVan-Serverversion.", x);
            }

            return ret;
        }


        /// <summary>
        /// Generates md5-checksum for the given manager release file.
        /// </summary>
        /// <param name="filename">Filename of the release zip archive.</param>
        /// <returns>MD5 check sum of the given file.</returns>
        public string GetMNeoHashFromFile(string filename)
        {
            try
            {
                // Each of the 16 hash bytes becomes two lowercase hex digits, giving 32
                // characters, the form compared with the list's md5 value.
                FileStream fs = new FileStream(filename, FileMode.Open);
                MD5 md5 = new MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(fs);
                fs.Close();
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception x)
            {
                LogMsg("Fehler beim Erzeugen der MD5-Checksumme für die Datei " + (filename ?? "NULL") + ".", x);
                return null;
            }
        }


        /// <summary>
        /// connectionOK turns true as soon as Open succeeds, before the role query runs. Full
        /// access means membership in the sysadmin server role. IS_SRVROLEMEMBER returns 1 for a
        /// member and 0 for a non-member; a NULL result arrives as DBNull, not int, and therefore
        /// counts as no access.
        /// </summary>
        internal bool ValidateFullDbAccess(out bool connectionOK)
        {
            connectionOK = false;

            bool fullDbAccess = false;

            SqlConnection connection = null;
            SqlCommand command = null;

            try
            {
                connection = new SqlConnection(m_dbStringBuilder.ConnectionString);
                command = new SqlCommand("SELECT IS_SRVROLEMEMBER('sysadmin');", connection);

                connection.Open();
                connectionOK = true;
                object isSysadmin = command.ExecuteScalar();
                connection.Close();

                if (isSysadmin is int)
                {
                    if ((int)isSysadmin == 1)
                    {
                        fullDbAccess = true;
                    }
                }
            }
            catch (Exception x)
            {
                LogMsg("Fehler beim Testen des Datenbankzugriffs.", x);
            }
            finally
            {
                if (connection != null && connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }

            return fullDbAccess;
        }


        /// <summary>
        /// Writes a full backup of the builder's catalog. The file is named
        /// catalog_yyMMdd_HH-mm-ss.bak; for example, catalog "Lic" backed up at 14:05:09 gives
        /// Lic_&lt;date&gt;_14-05-09.bak. SQL Server itself resolves the DISK path, so the file
        /// lands on the database machine's disk, which matches this folder only when the server is
        /// local.
        /// </summary>
        internal bool BackupDB()
        {
            bool success = false;

            SqlConnection connection = null;
            SqlCommand command = null;

            try
            {
                // sql conncection
                m_backupFile = Path.Combine(m_downloadDir, m_dbStringBuilder.InitialCatalog +  "_" + DateTime.Now.ToString("yyMMdd_HH-mm-ss") + ".bak");
                connection = new SqlConnection(m_dbStringBuilder.ToString());
                // With this false, errors above severity 10 surface as exceptions instead of
                // InfoMessage events; the handler then mostly receives the percent-done messages.
                connection.FireInfoMessageEventOnUserErrors = false;
                connection.InfoMessage += connection_InfoMessage;
                string backupSQL = "BACKUP DATABASE @databaseName TO DISK=@backupFile";
                command = new SqlCommand(backupSQL, connection);
                command.Parameters.AddWithValue("@databaseName", m_dbStringBuilder.InitialCatalog);
                command.Parameters.AddWithValue("@backupFile", m_backupFile);
                // Zero removes the time limit, since a large backup can run long.
                command.CommandTimeout = 0;

                connection.Open();

                // Executing asynchronously lets this thread poll every 500 ms and append a dot to
                // the log line meanwhile. EndExecuteNonQuery rethrows any error the server
                // reported.
                IAsyncResult result = command.BeginExecuteNonQuery();
                while (!result.IsCompleted)
                {
                    Thread.Sleep(500);
                    LogMsg(m_waitString, append: true);
                }
                command.EndExecuteNonQuery(result);

                success = true;
            }
            catch (Exception x)
            {
                success = false;
                LogMsg("Datenbanksicherung fehlgeschlagen.", x);
            }
            finally
            {
                // The handler is detached and the connection closed only if it is still open.
                if (connection != null && connection.State == ConnectionState.Open)
                {
                    connection.InfoMessage -= connection_InfoMessage;
                    connection.Close();
                }
            }

            return success;
        }


        /// <summary>
        /// information ouput during the database backup creation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void connection_InfoMessage(object sender, SqlInfoMessageEventArgs e)
        {
            // Errors above severity 10 are logged and turned into an exception; lower-severity
            // messages are logged as progress text.
            foreach (SqlError err in e.Errors)
            {
                if (err.Class > 10)
                {
                    LogMsg("Backupinformation: " + err.Message);
                    throw new Exception("backup failed!");
                }
                else
                {
                    LogMsg("Forstschritt: " + err.Message);
                }
            }
        }


        internal bool UpdateDB()
        {
            bool success = false;

            SqlConnection connection = null;
            SqlCommand sqlCommand = null;
            SqlTransaction transaction = null;

            try
            {
                FileInfo file = new FileInfo(m_extractFolder + "\\DB\\" + "mneo_db_script_" + m_recommendedServerVersion.ToString().Replace(".", "_") + ".sql");
                string scriptContent = File.ReadAllText(file.FullName);

                // A missing file throws from ReadAllText; an empty or whitespace-only file is
                // treated as a failure too.
                if (String.IsNullOrWhiteSpace(scriptContent))
                {
                    throw new Exception("Das Skript zur Datenbankaktualisierung konnte nicht gelesen werden.");
                }
                List<string> batches = splitBatches(scriptContent);

                List<string> additionalScripts = getAdditionalScripts();

                connection = new SqlConnection(m_dbStringBuilder.ToString());
                // The initial command text is only a placeholder; each batch replaces it before
                // execution.
                sqlCommand = new SqlCommand(scriptContent, connection);
                sqlCommand.CommandTimeout = 0;

                connection.Open();
                transaction = connection.BeginTransaction();
                sqlCommand.Transaction = transaction;
                foreach (string batch in batches)
                {
                    sqlCommand.CommandText = batch;
                    sqlCommand.ExecuteNonQuery();
                }

                // execute optional scenario-based additional scripts
                foreach (string script in additionalScripts)
                {
                    sqlCommand.CommandText = script;
                    sqlCommand.ExecuteNonQuery();
                }

                transaction.Commit();
                connection.Close();
                success = true;
            }
            catch (Exception x)
            {
                // The transaction exists only if Open and BeginTransaction succeeded; failures
                // before that skip the rollback.
                if (transaction != null)
                    transaction.Rollback();

                success = false;
                LogMsg("Fehler bei der Aktualisierung der Datenbank.", x);
            }
            finally
            {
                if (connection != null && connection.State == ConnectionState.Open)
                    connection.Close();
            }

            return success;
        }


        /// <summary>
        /// search and read all additional scripts mneo_db_script_XX_X_X_XX.sql_1, .sql_2, ...
        /// </summary>
        /// <returns></returns>
        private List<string> getAdditionalScripts()
        {
            List<string> additionalScripts = new List<string>();
            int cur = 1;

            while (File.Exists(m_extractFolder + "\\DB\\" + "mneo_db_script_" + m_recommendedServerVersion.ToString().Replace(".", "_") + ".sql_" + cur.ToString()))
            {
                FileInfo file = new FileInfo(m_extractFolder + "\\DB\\" + "mneo_db_script_" + m_recommendedServerVersion.ToString().Replace(".", "_") + ".sql_" + cur.ToString());
                string scriptContent = File.ReadAllText(file.FullName);
                additionalScripts.AddRange(splitBatches(scriptContent));
                cur++;
            }

            return additionalScripts;
        }


        /// <summary>
        /// the batches of a script: the parts between lines that hold only GO
        /// </summary>
        private static List<string> splitBatches(string script)
        {
            List<string> batches = new List<string>();
            // GO is a client-side separator, not T-SQL, so each part is sent separately. Multiline
            // mode lets ^ and $ match at line ends, and \r? absorbs the CR of CRLF text, since $
            // matches before \n. Example: "A\r\nGO\r\nB" splits into "A\r\n" and "\nB". Lowercase
            // "go" also splits, but "GO 5" does not. Whitespace-only parts are dropped.
            foreach (string batch in Regex.Split(script, @"^[ \t]*GO[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                if (!String.IsNullOrWhiteSpace(batch))
                    batches.Add(batch);
            }
            return batches;
        }


        /// <summary>
        /// Starts setup.exe from the extracted Server folder and blocks until it exits. Exit code 0
        /// counts as success. A missing file makes Start throw to the caller.
        /// </summary>
        internal bool InstallMsi()
        {
            // execute installer and wait until done
            string installerPath = m_extractFolder + "\\Server\\setup.exe";
            var installerProc = new Process();
            installerProc.StartInfo.FileName = installerPath;
            installerProc.Start();
            installerProc.WaitForExit();

            if (installerProc.ExitCode != 0)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Stops the two named services and ends one process whose name starts with the given
        /// prefix.
        /// </summary>
        internal void KillEmAll()
        {
            StopService("MivoVanLicenseService");
            StopService("MivoVanUpdateService");
            killProcess("MivoVan-Servermanager");
        }


        /// <summary>
        /// Stop only requests the stop and does not wait for it. Services that are absent or not
        /// running are left alone. The controller has no machine name set, so it targets the local
        /// computer.
        /// </summary>
        private void StopService(string name)
        {
            ServiceController controller = new ServiceController();
            ServiceController[] services = ServiceController.GetServices(".");
            foreach (ServiceController sc in services)
            {
                if (sc.ServiceName == name)
                {
                    controller.ServiceName = name;
                    if (controller.Status == ServiceControllerStatus.Running)
                    {
                        controller.Stop();
                    }
                }
            }
        }


        /// <summary>
        /// Only the first process whose name starts with the prefix is killed, and then true is
        /// returned. Further matches keep running.
        /// </summary>
        private bool killProcess(string name)
        {
            Process[] processes = Process.GetProcesses();
            foreach (Process proc in processes)
            {
                if (proc.ProcessName.StartsWith(name))
                {
                    proc.Kill();
                    return true;
                }
            }
        
            return false;
        }


        /// <summary>
        /// Reads the Release value from the 32-bit registry view and compares it with 460798.
        /// Returns false when the key or the value is missing.
        /// </summary>
        public static bool IsMinimumNET47()
        {
            using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\"))
            {
                if (ndpKey != null && ndpKey.GetValue("Release") != null)
                {
                    return (int)ndpKey.GetValue("Release") >= 460798;
                }
                
                return false;
            }
        }


        #region Log-Message Event Handling
        // delegate for logging messages
        public delegate void LogMsgHandler(object sender, string msg, bool append = false);

        // event for fireing messages to handler
        public event LogMsgHandler LogMsgEvent;
        #endregion


    }
}
