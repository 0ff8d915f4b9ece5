/*
 * Keeps a local folder of client installers in step with what an update server allows for the
 * installed license server version. The installed server version is read from the registry and
 * cached, and the update URL also comes from the registry. That URL supplies an XML lookup that
 * names the newest allowed client, and the chosen client is then downloaded and checked against
 * its MD5 hash. The folder is created next to the running assembly and shared through WMI, and it
 * also holds a size-rotated log file. Callers must run GetInstalledServerVersion, then
 * DownloadServerVersionLookup, then DownloadAndVerifyNewClient, because each step reads fields
 * that the one before it sets.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Microsoft.Win32;


namespace RalbeRen {
	public class Core {



		private string m_registryPathLicenseServer = @"Software\MivoVanLicenseService";
		private XmlDocument m_serverVersionLookup;
		/// <summary>
		/// Resolves to the executing assembly's folder plus the share name, for example C:\App plus
		/// MivoVanClient. The path is fixed when the object is built, so changing FileShareName
		/// later does not move it.
		/// </summary>
		private string m_downloadDir = Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), FileShareName);
		/// <summary>
		/// Appended to the update URL to download the lookup, and also used as the local file name.
		/// </summary>
		private string m_serverVersionLookupFileName = @"mneo_server_version_26.xml";
		System.Version m_installedServerVersion;
		/// <summary>
		/// Size limit in kilobytes; LogMsg multiplies it by 1024, so the file rolls over after
		/// 512000 bytes.
		/// </summary>
		private int maxLogFileSizeKb = 500;



		public Core(bool createFileShare = true) {
			if (Environment.Is64BitOperatingSystem) {
				// On 64-bit Windows the key is read from the Wow6432Node view of the registry
				// path.
				this.m_registryPathLicenseServer = @"Software\Wow6432Node\MivoVanLicenseService";
			}
			if (createFileShare) {
				// With false, no folder or share is created here; DownloadServerVersionLookup
				// still checks for the folder itself.
				this.downloadDirOK();
			}

		}






		public System.Version GetInstalledServerVersion() {
			// Reset first so a missing key, a missing value or an exception leaves the cached
			// version null, which blocks the later steps.
			this.m_installedServerVersion = null;
			RegistryKey keyLicenseServer = null;
			try {
				keyLicenseServer = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(this.m_registryPathLicenseServer, true);
				if (keyLicenseServer != null) {
					object o = keyLicenseServer.GetValue("ServerVersion", null);
					if (o != null) {
						if (o.GetType() == typeof(string)) {
							// Only string values are parsed; a value that fails to parse leaves
							// the field null.
							System.Version.TryParse((string)o, out m_installedServerVersion);
						}
					}
				}
			} catch (Exception ex) {
				this.LogMsg("GetInstalledServerVersion failed.", ex);
				this.m_installedServerVersion = null;
			} finally {
				if (keyLicenseServer != null) {
					keyLicenseServer.Close();
				}
			}
			return this.m_installedServerVersion;
		}



		public System.Version DownloadServerVersionLookup(out string recommendedClientMd5) {
			System.Version result = null;
			recommendedClientMd5 = null;

			if (this.downloadDirOK() && this.m_installedServerVersion != null) {
				string updateUrl = this.GetUpdateUrl();
				if (!string.IsNullOrWhiteSpace(updateUrl)) {
					// GetUpdateUrl always ends in a slash, so this gives base/ followed by the
					// file name.
					updateUrl = updateUrl + this.m_serverVersionLookupFileName;
					string filename = Path.Combine(this.m_downloadDir, m_serverVersionLookupFileName);

					using(WebClient wc = new WebClient()) {
						// This method has no try block, so download and XML load exceptions
						// propagate to the caller.
						wc.DownloadFile(updateUrl, filename);
					}

					this.m_serverVersionLookup = new XmlDocument();
					this.m_serverVersionLookup.XmlResolver = null;
					this.m_serverVersionLookup.Load(filename);
					// Matches on the text of the version child, so the registry string must equal
					// Version.ToString exactly; 2.6.1 does not match 2.6.1.0.
					XmlNode serverVersionNode = this.m_serverVersionLookup.SelectSingleNode("/DorroLorLookup/DorroLor[version = '" + m_installedServerVersion.ToString() + "']");
					if (serverVersionNode != null) {
						Version maxVersion = null;
						String md5 = null;
						foreach (XmlNode n in serverVersionNode.SelectNodes("allowedClientVersion")) {
							Version ver;
							if (Version.TryParse(n.InnerText, out ver)) {
								// Versions compare numerically, so 1.10 beats 1.2; entries that
								// fail to parse are skipped, and the md5 is taken from the winning
								// node.
								if (maxVersion == null || ver > maxVersion) {
									maxVersion = ver;
									md5 = n.Attributes["md5"].InnerText;
								}
							}
						}
						if (maxVersion != null) {
							result = maxVersion;
							recommendedClientMd5 = md5;
						}
					} else {
						this.LogMsg("DownloadServerVersionLookup aborted because installed server version not found in lookup.");
						// A server version that is not in the lookup returns null, the same result
						// as a server entry with no parseable client versions.
						return null;
					}
				}
			} else {
				this.LogMsg("DownloadServerVersionLookup aborted because download-directory is missing or installed server version unknown.");
			}
			return result;
		}



		private string GetUpdateUrl() {
			string updateUrl = null;
			RegistryKey keyLicenseServer = null;
			try {
				keyLicenseServer = Registry.LocalMachine.OpenSubKey(this.m_registryPathLicenseServer, true);
				if (keyLicenseServer != null) {
					object o = keyLicenseServer.GetValue("updateUrl", null);
					if (o != null) {
						if (o.GetType() == typeof(string)) {
							updateUrl = (string)o;
							if (updateUrl.EndsWith(@"/mneoversion.xml")) {
								updateUrl = updateUrl.Replace(@"mneoversion.xml", string.Empty);
							}
							if (!updateUrl.EndsWith(@"/")) {
								updateUrl = updateUrl + @"/";
							}
						}
					}
				}
			} catch (Exception ex) {
				this.LogMsg("GetUpdateUrl failed.", ex);
				updateUrl = null;
			} finally {
				if (keyLicenseServer != null) {
					keyLicenseServer.Close();
				}
			}
			return updateUrl;
		}



		private bool downloadDirOK() {  //wir sammeln die downloads immer im arbeitsverzeichnis des programms und überlassen die übertragung auf die mivoVan -clients dem dialog.
			bool result = false;
			try {
				if (Directory.Exists(this.m_downloadDir)) {
					result = true;
				} else if (Directory.CreateDirectory(this.m_downloadDir) != null
					//wir müssen die share jetzt einrichten
					&& this.MakeFileShare(Environment.MachineName, this.m_downloadDir, FileShareName)) {
					// If creating the share fails, this returns false, but a later call returns
					// true because the folder now exists.
					result = true;
				} else {
					this.LogMsg("downloadDirOK failed. could not create download-directory");
				}
			} catch (Exception ex) {
				this.LogMsg("downloadDirOK failed.", ex);
			}
			return result;
		}


		public System.Version GetCurrentClientVersion() {
			System.Version version = null;
			try {
				foreach (string fi in Directory.GetFiles(this.m_downloadDir,"MivoVanClient_*.exe")) {
					Version fiVer;
					// MivoVanClient_2_6_3.exe becomes 2_6_3, then 2.6.3; names that do not parse
					// are ignored, and the highest version wins.
					if (System.Version.TryParse(Path.GetFileName(fi).Replace(".exe", string.Empty).Substring("MivoVanClient_".Length).Replace("_", "."), out fiVer)) {
						if (version == null || fiVer > version) {
							version = fiVer;
						}
					}
				}
			} catch (Exception ex) {
				this.LogMsg("GetCurrentClientVersion failed.", ex);
			}
			return version;
		}



		public bool DownloadAndVerifyNewClient(Version clientVersion, bool deleteOldVersions) {
			bool result = false;
			try {
				// Needs both fields set by the earlier steps; if either is null, the exception is
				// caught below and false is returned.
				XmlNode clientNode = this.m_serverVersionLookup.SelectSingleNode("/DorroLorLookup/DorroLor[version = '" + m_installedServerVersion.ToString() + "']/allowedClientVersion[text() = '" + clientVersion.ToString() + "']");
				if (clientNode != null) {
					string url = clientNode.Attributes["url"].Value;
					string md5 = clientNode.Attributes["md5"].Value;

					// The file keeps the name from the URL, so a later GetCurrentClientVersion
					// finds it only if that name follows the MivoVanClient_x_y pattern.
					string filename = Path.Combine(this.m_downloadDir, Path.GetFileName(url));
					using(WebClient wc = new WebClient()) {
						wc.DownloadFile(url, filename);
					}
					// The comparison is case-sensitive against lowercase hex, so the md5 attribute
					// must be lowercase to match.
					if (GetMNeoHashFromFile(filename) == md5) {
						//download succeeded, delete old versions if requested
						if (deleteOldVersions) {
							try {
								foreach (string fi in Directory.GetFiles(this.m_downloadDir)) {
									// Keeps the lookup XML and log.txt; every other file,
									// including log.bak and older installers, is removed.
									if (!fi.EndsWith(".xml") && !fi.EndsWith(".txt")) {
										if (fi != filename) {
											File.Delete(fi);
										}
									}
								}
							} catch (Exception ex) {
								this.LogMsg("Could not delete old client-file", ex);
							}
						}
						result = true;
					} else {
						// A file that fails the check is removed so it cannot be picked up as a
						// client version.
						File.Delete(filename);
						this.LogMsg("DownloadAndVerifyNewClient aborted because downloaded file is not valid (md5).");
					}
				} else {
					this.LogMsg("DownloadAndVerifyNewClient aborted because version not found in lookup.");
				}
			} catch (Exception ex) {
				this.LogMsg("DownloadAndVerifyNewClient failed for file.", ex);
			}
			return result;
		}



		/// <summary>
		/// Returns 32 lowercase hex characters, or null if the file cannot be opened or read.
		/// </summary>
		public string GetMNeoHashFromFile(string filename) {
			try {
				byte[] hashValue;
				using (FileStream fs = new FileStream(filename, FileMode.Open))
				using (var md5 = new MD5CryptoServiceProvider()) {
					hashValue = md5.ComputeHash(fs);
				}
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < hashValue.Length; i++) {
					sb.Append(hashValue[i].ToString("x2"));
				}
				return sb.ToString();

			} catch (Exception ex) {
				this.LogMsg("GetMNeo5HashFromFile failed for file " + (filename ?? "NULL") + ".", ex);
				return null;
			}
		}


		/// <summary>
		/// a new log-file is started when the current one exceeds maxLogFileSizeKb
		/// </summary>
		/// <param name="msg"></param>
		/// <param name="ex"></param>
		/// <param name="startNewLines"></param>
		public void LogMsg(string msg, Exception ex = null, int startNewLines = 0) {
			if (msg == null) {
				msg = string.Empty;
			}
			// The log lives in the download folder, so it is also visible through the share.
			string filename = Path.Combine(this.m_downloadDir, "log.txt");
			string exStr = string.Empty;
			if (ex != null) {
				exStr = Environment.NewLine + ex.ToString();
			}
			string logTxt = DateTime.Now.ToString() + ": " + (msg ?? string.Empty) + exStr;
			try {
				if (!File.Exists(filename)) {
					File.CreateText(filename).Close();
				}

				FileInfo fi = new FileInfo(filename);
				// Only one backup is kept: any existing log.bak is replaced and log.txt starts
				// empty; rotation errors are ignored and writing continues.
				if (fi.Length > (this.maxLogFileSizeKb * 1024)) {
					try {
						if (File.Exists(filename.Replace(".txt", ".bak"))) {
							File.Delete(filename.Replace(".txt", ".bak"));
						}
						File.Move(filename, filename.Replace(".txt", ".bak"));
						File.CreateText(filename).Close();
					} catch (Exception) {
					}
				}

				using (StreamWriter w = File.AppendText(filename)) {
					for (int i = 0; i < startNewLines; i++) {
						// Each pass writes a newline string followed by a line break, so it gives
						// two line breaks per count.
						w.WriteLine(Environment.NewLine);
					}
					w.WriteLine(logTxt);
				}
			} catch (Exception) {
			}
		}



		public bool MakeFileShare(string servername, string filepath, string sharename) {
			bool result = false;
			try {
				// The share is created on the named machine through the cimv2 WMI namespace.
				ManagementScope scope = new ManagementScope(string.Format(@"\\{0}\root\cimv2", servername));
				ManagementClass managementClass = new ManagementClass("Win32_Share");
				managementClass.Scope = scope;
				// Win32_Share.Create takes Path, Name and Type in that order; type 0 means a disk
				// drive share, and a return value of 0 means success.
				object[] methodParameters = { filepath, sharename, "0"};
				uint returnValue = (uint)managementClass.InvokeMethod("Create", methodParameters);
				if (returnValue == 0) {
					result = true;
				}
			} catch (Exception ex) {
				this.LogMsg(string.Format(@"failed to create share {0}:", sharename), ex);
			}

			return result;
		}



		public bool DeleteFileShare() {
			bool result = false;

			string sharename = FileShareName;
			try {
				// The default local scope is used; every share whose name matches is deleted, and
				// the method returns true if any Delete call returned 0.
				ManagementClass managementClass = new ManagementClass("Win32_Share");
				var instances = managementClass.GetInstances();
				foreach(ManagementObject obj in instances) {
					if(Convert.ToString(obj["Name"])==sharename) {
						if(Convert.ToUInt32( obj.InvokeMethod("Delete",new object[] { }))==0) {
							result = true;
						}
					}
				}
			} catch (Exception ex) {
				this.LogMsg(string.Format(@"failed to delete share {0}:", sharename), ex);
			}

			return result;
		}





		public static string FileShareName = "MivoVanClient";
	}
}
