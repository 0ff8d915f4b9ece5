/*
 * Serves every client session from shared static state. Settings and the licence are read from the
 * local machine registry into static fields, once in the static constructor and again on each
 * update call. The client table, the lock table, the licence pair and the monthly map-call counter
 * are changed under one lock object. A client holds a seat from login until it sleeps, logs out,
 * is kicked, or is dropped after a callback fails, and the licence's client maximum caps the awake
 * seats. User logins and object locks hang off a registered client, so dropping a client logs its
 * user out and frees its locks. Each save call turns a serialised DataSet into one SQL Server
 * transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml;
using LicenseService.DataLayer;
using Microsoft.Win32;

namespace LicenseService
{
    /// <summary>
    /// The licence service: client and user sessions, seats, locks, notices, settings, the licence,
    /// Bing usage and the saves. One instance per client session; the shared state is static.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class LicenseService : ILicenseService
    {
        /// <summary>
        /// Declared first because static field initializers run in text order before the static
        /// constructor body, and loadLicense writes to this logger.
        /// </summary>
        public static Logger Logger = new Logger();

        /// <summary>
        /// On a 64-bit OS the path points into Wow6432Node, the location the 32-bit registry view
        /// uses, so both OS kinds read the same settings.
        /// </summary>
        private static string registryPath = Environment.Is64BitOperatingSystem ? "Software\\Wow6432Node\\MivoVanLicenseService" : "Software\\MivoVanLicenseService";

        /// <summary>
        /// Guards the client and lock tables, the licenceKey/license pair and the three map-call
        /// counter fields.
        /// </summary>
        private static object thisLock = new object();

        // clients by ClientID
        private static Dictionary<string, Client> clients = new Dictionary<string, Client>();
        // locks by lock type and object id
        private static Dictionary<Tuple<LockTypeEnum, string>, Lock> locks = new Dictionary<Tuple<LockTypeEnum, string>, Lock>();

        /// <summary>
        /// Computed in a field initializer, so it is ready before the static constructor's
        /// loadLicense decodes the stored key against it.
        /// </summary>
        private static string hardwareKey = ALock35.HardwareKey.Compute();
        /// <summary>
        /// Holds the raw stored key. It is always assigned together with license under thisLock, so
        /// getLicenseKey sees a matching pair.
        /// </summary>
        private static string licenseKey;
        /// <summary>
        /// Null when the stored key is missing or does not decode for this hardware key; every
        /// licence getter treats null as no licence.
        /// </summary>
        private static ALock35.License license;

        /// <summary>
        /// The setting fields are cached copies of registry values. A maintainer who changes the
        /// registry must call the matching update method before the getters return the new value.
        /// </summary>
        private static string connectionString;
        private static string umAddress;
        private static string umDnsIdentity;
        private static string licenseCenterAddress;
        private static string licenseCenterDnsIdentity;
        private static string tortevexWebAddress;
        private static string tortevexWebDnsIdentity;
        private static string updateUrl;
        private static bool isTerminalserverMode;

        /// <summary>
        /// The map-call counter lives only in memory and starts at zero on every process start. A
        /// year and month of zero never match today, so the count reads 0 until the first binged
        /// call.
        /// </summary>
        private static int bingYear;
        private static int bingMonth;
        private static int bingCount;

        /// <summary>
        /// Runs once, before the first instance or static member is used. A missing registry key
        /// leaves every setting as an empty string, not null.
        /// </summary>
        static LicenseService()
        {
            // The licence is loaded first so its log line precedes the settings; none of the later
            // loads depend on it.
            loadLicense();
            loadConnectionString();
            loadUMAddress();
            loadLicenseCenterAddress();
            loadTortevexWebAddress();
            loadUpdateUrl();
            loadIsTerminalserverMode();
        }

        /// <summary>
        /// Called when the service stops or the machine shuts down: forgets all clients and locks.
        /// </summary>
        public static void shutdown()
        {
            // Only the tables are emptied: no notices are sent and no user logout history is
            // written for the clients dropped here.
            lock (thisLock)
            {
                // After this, heartBeat returns false for every former client, and they must log
                // in again to hold a seat.
                clients.Clear();
                locks.Clear();
            }
            Logger.writeLine("LicenseService shut down");
        }

        #region Registry

        /// <summary>
        /// Returns null when the key or the value is missing, or when the read throws; the
        /// exception is logged and never passed on.
        /// </summary>
        private static object getRegistryValue(string name)
        {
            try
            {
                // Opened read-only and disposed at once, so no key handle outlives the call.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(registryPath, false))
                {
                    return key == null ? null : key.GetValue(name, null);
                }
            }
            catch (Exception e)
            {
                Logger.writeLine("Registry read failed (" + name + "): " + e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Turns a missing value into an empty string and any other type into its ToString form, so
        /// callers never see null.
        /// </summary>
        private static string getRegistryString(string name)
        {
            object value = getRegistryValue(name);
            return value == null ? string.Empty : value.ToString();
        }

        private static void loadConnectionString()
        {
            connectionString = getRegistryString("connectionString");
        }

        private static void loadUMAddress()
        {
            umAddress = getRegistryString("umAddress");
            umDnsIdentity = getRegistryString("umDnsIdentity");
        }

        private static void loadLicenseCenterAddress()
        {
            licenseCenterAddress = getRegistryString("licenseCenterAddress");
            licenseCenterDnsIdentity = getRegistryString("licenseCenterDnsIdentity");
        }

        private static void loadTortevexWebAddress()
        {
            tortevexWebAddress = getRegistryString("tortevexWebAddress");
            tortevexWebDnsIdentity = getRegistryString("tortevexWebDnsIdentity");
        }

        private static void loadUpdateUrl()
        {
            updateUrl = getRegistryString("updateUrl");
        }

        private static void loadIsTerminalserverMode()
        {
            // The value may be a DWORD or a string, so each form is handled in turn.
            object value = getRegistryValue("terminalserver_mode");
            bool result;
            // A DWORD counts as true when non-zero. A string goes through bool.TryParse, so "True"
            // or "false" work; the string "1" is also true. Any other string, such as "0" or
            // "yes", or a missing value, gives false.
            if (value is int)
                isTerminalserverMode = (int)value != 0;
            else if (value != null && bool.TryParse(value.ToString(), out result))
                isTerminalserverMode = result;
            else
                isTerminalserverMode = value != null && value.ToString() == "1";
        }

        /// <summary>
        /// Decodes outside the lock, then swaps both fields inside it. Concurrent readers see
        /// either the old pair or the new one, never a mix.
        /// </summary>
        private static void loadLicense()
        {
            string key = getRegistryString("Key");
            // Decoding against this machine's hardware key means a key stored for another machine
            // yields null and the service runs unlicensed.
            ALock35.License decoded = ALock35.License.Decode(key, hardwareKey);
            lock (thisLock)
            {
                licenseKey = key;
                license = decoded;
            }
            // The hardware key is logged on failure, so the log shows which key a new licence must
            // be issued for.
            Logger.writeLine(decoded == null ? "No valid licence for hardware key " + hardwareKey : "Licence loaded");
        }

        #endregion

        #region Saves

        /// <summary>
        /// Writes every table of the serialised DataSet in one transaction: additions and changes
        /// in table order, deletions in reverse table order. Returns the saved DataSet.
        /// </summary>
        private byte[] save(string connectionString, byte[] binary, bool insert, bool update, bool delete, Action<DataSet> prepare)
        {
            // Both start as null, so the catch and finally blocks can tell how far the method got
            // before a failure.
            SqlConnection connection = null;
            SqlTransaction transaction = null;
            try
            {
                // prepare runs on the deserialised rows before any connection opens, so it can
                // stamp values that the insert pass then writes.
                DataSet ds = DLHelpers.GetDataSetFromBytes<DataSet>(binary);
                if (prepare != null)
                    prepare(ds);

                connection = new SqlConnection(connectionString);
                connection.Open();
                transaction = connection.BeginTransaction();

                // The adapter's command is bound to this connection and transaction with empty
                // text. The command builder derives its commands from that adapter, and SaveTable
                // receives the adapter, the builder and the transaction.
                SqlDataAdapter adapter = new SqlDataAdapter(new SqlCommand(string.Empty, connection, transaction));
                SqlCommandBuilder builder = new SqlCommandBuilder(adapter);

                // The first pass writes additions and changes from the first table to the last.
                for (int i = 0; i < ds.Tables.Count; i++)
                    DLHelpers.SaveTable(adapter, ds.Tables[i], builder, transaction, insert, update, false);
                // The delete pass runs afterwards in reverse table order, so rows of later tables
                // go before rows of earlier tables. This mirrors the order of the additions pass.
                if (delete)
                {
                    for (int i = ds.Tables.Count - 1; i >= 0; i--)
                        DLHelpers.SaveTable(adapter, ds.Tables[i], builder, transaction, false, false, true);
                }

                // Nothing is written for good until this commit, so a failure in any table leaves
                // the database as it was.
                transaction.Commit();
                // Cleared after the commit so the catch block never tries to roll back a
                // transaction that has already been committed.
                transaction = null;
                // The DataSet is serialised again after both passes, so the caller gets back the
                // rows as they stand after the save.
                return DLHelpers.GetBytesFromDataSet(ds);
            }
            catch (Exception e)
            {
                // A failure before BeginTransaction, such as bad bytes or a failed Open, skips the
                // rollback. A failed rollback is only logged, so the original error still reaches
                // the client.
                if (transaction != null)
                {
                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception rollbackError)
                    {
                        Logger.writeLine("Rollback failed: " + rollbackError.ToString());
                    }
                }
                Logger.writeLine("Save failed: " + e.ToString());
                // Rethrown as a FaultException carrying only the message, so the WCF client gets a
                // fault instead of a faulted channel.
                throw new FaultException(e.Message);
            }
            finally
            {
                // Closed on every path, whether the save commits, rolls back or fails before the
                // transaction starts.
                if (connection != null)
                    connection.Close();
            }
        }

        /// <summary>
        /// The full save: inserts, updates and deletes with no row preparation.
        /// </summary>
        private byte[] save(string connectionString, byte[] binary)
        {
            return save(connectionString, binary, true, true, true, null);
        }

        public byte[] SaveStorageLocation(string connectionString, byte[] binary)
        {
            return save(connectionString, binary);
        }

        public byte[] SaveStorageOrder(string connectionString, byte[] binary)
        {
            return save(connectionString, binary);
        }

        public byte[] SaveAcquisitionAccount(string connectionString, byte[] binary, bool saveOnlyAdditionsAndSubstractions)
        {
            // account movements are only ever added: the limited save writes new rows only
            if (saveOnlyAdditionsAndSubstractions)
                return save(connectionString, binary, true, false, false, null);
            // Without the flag, the account data is saved in full like every other entity.
            return save(connectionString, binary);
        }

        public byte[] SaveVehicle(string connectionString, byte[] binary, int companyId)
        {
            // new vehicle rows belong to the given company
            return save(connectionString, binary, true, true, true, ds =>
            {
                // Only tables that have a tbl_firma_id column are touched. Rows that already
                // existed keep their stored company; only rows in the Added state get companyId.
                foreach (DataTable table in ds.Tables)
                {
                    if (!table.Columns.Contains("tbl_firma_id"))
                        continue;
                    foreach (DataRow row in table.Select(null, null, DataViewRowState.Added))
                        row["tbl_firma_id"] = companyId;
                }
            });
        }

        public byte[] SaveToDoDefinition(string connectionString, byte[] binary)
        {
            return save(connectionString, binary);
        }

        public byte[] SaveProject(string connectionString, byte[] binary)
        {
            return save(connectionString, binary);
        }

        public byte[] SavePacket(string connectionString, byte[] binary)
        {
            return save(connectionString, binary);
        }

        public byte[] SaveActivity(string connectionString, byte[] binary)
        {
            return save(connectionString, binary);
        }

        public byte[] SaveChecklist(string connectionString, byte[] binary)
        {
            return save(connectionString, binary);
        }

        public byte[] SaveDunninRun(string connectionString, byte[] binary)
        {
            return save(connectionString, binary);
        }

        public byte[] SaveLateInterest(string connectionString, byte[] binary)
        {
            return save(connectionString, binary);
        }

        public byte[] SaveTeam(string connectionString, byte[] binary)
        {
            return save(connectionString, binary);
        }

        public byte[] SaveCustomerDamage(string connectionString, byte[] binary)
        {
            return save(connectionString, binary);
        }

        public byte[] SavePersonDamage(string connectionString, byte[] binary)
        {
            return save(connectionString, binary);
        }

        public byte[] SaveVehicleDamage(string connectionString, byte[] binary)
        {
            return save(connectionString, binary);
        }

        public byte[] SaveEmployeeAccount(string connectionString, byte[] binary)
        {
            return save(connectionString, binary);
        }

        public byte[] SaveCommission(string connectionString, byte[] binary)
        {
            return save(connectionString, binary);
        }

        public byte[] SaveCashBox(string connectionString, byte[] binary)
        {
            return save(connectionString, binary);
        }

        public byte[] SavePrePlanning(string connectionString, byte[] binary)
        {
            return save(connectionString, binary);
        }

        public byte[] SavePurchase(string connectionString, byte[] binary)
        {
            return save(connectionString, binary);
        }

        public byte[] SaveBill(string connectionString, byte[] binary)
        {
            return save(connectionString, binary);
        }

        public byte[] SaveTour(string connectionString, byte[] binary)
        {
            return save(connectionString, binary);
        }

        public byte[] SaveOffer(string connectionString, byte[] binary)
        {
            return save(connectionString, binary);
        }

        public byte[] SaveUGL(string connectionString, byte[] binary)
        {
            return save(connectionString, binary);
        }

        #endregion

        #region Licence

        public int getNewLicense()
        {
            // Both values are copied under the lock so one call always uses a matching address and
            // identity.
            string address;
            string identity;
            lock (thisLock)
            {
                address = licenseCenterAddress;
                identity = licenseCenterDnsIdentity;
            }

            int code;
            string newLicense;
            // Mono's transaction-flow channel leaves an ambient transaction on the thread that opens
            // a client; later saves on this thread would enlist in it
            System.Transactions.Transaction ambient = System.Transactions.Transaction.Current;
            // Any failure, including an empty or malformed address that makes the Uri constructor
            // throw, ends in the catch below and reaches the client as a FaultException.
            try
            {
                // net.tcp without security, as the server manager's LicenseCenter endpoint; any other
                // address over http
                Uri uri = new Uri(address);
                // Only the exact scheme net.tcp picks the TCP binding; https or any other scheme
                // gets a BasicHttpBinding.
                System.ServiceModel.Channels.Binding binding = uri.Scheme == "net.tcp" ? (System.ServiceModel.Channels.Binding)new NetTcpBinding(SecurityMode.None) : new BasicHttpBinding();
                // With no stored identity the endpoint has no expected DNS identity.
                EndpointAddress endpoint = string.IsNullOrEmpty(identity)
                    ? new EndpointAddress(uri)
                    : new EndpointAddress(uri, EndpointIdentity.CreateDnsIdentity(identity));
                ALock35Server.LicenseCenterClient licenseCenter = new ALock35Server.LicenseCenterClient(binding, endpoint);
                // Close on success and Abort on failure. Abort tears the channel down without the
                // graceful close that can itself throw on a faulted channel.
                try
                {
                    // The call sends this machine's hardware key, so the new licence is bound to
                    // it.
                    code = licenseCenter.GetNewLicense(out newLicense, hardwareKey);
                    licenseCenter.Close();
                }
                catch (Exception)
                {
                    licenseCenter.Abort();
                    throw;
                }
            }
            catch (Exception e)
            {
                Logger.writeLine("Licence center " + address + " not reachable: " + e.ToString());
                throw new FaultException("Licence center not reachable: " + e.Message);
            }
            finally
            {
                // Restored on every path, so saves made later on this thread run without that
                // transaction.
                System.Transactions.Transaction.Current = ambient;
            }

            Logger.writeLine("Licence center answered " + code);
            // Only code 0 with a non-empty licence is stored. The stored key is decoded again by
            // loadLicense, so a licence that does not match the hardware key leaves license null.
            // The code is returned whatever happens.
            if (code == 0 && !string.IsNullOrEmpty(newLicense))
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(registryPath))
                {
                    key.SetValue("Key", newLicense);
                }
                // Reloads the licence in place, so the new licence applies at once to every
                // session.
                loadLicense();
            }
            return code;
        }

        public void updateLicenseKey()
        {
            loadLicense();
        }

        public bool isLicenseKeyValid()
        {
            // Reads the static field without the lock; a concurrent reload makes this answer
            // either the old licence or the new one.
            return license != null;
        }

        public int getMaxClients()
        {
            // Each getter copies the field once, so the null check and the member read use the
            // same licence even if loadLicense swaps it in between.
            ALock35.License l = license;
            return l == null ? 0 : l.MaxClients;
        }

        public int getMaxCompanies()
        {
            ALock35.License l = license;
            return l == null ? 0 : l.MaxCompanies;
        }

        public int getFeaturePacketNumber()
        {
            ALock35.License l = license;
            return l == null ? 0 : l.FeaturePacketNumber;
        }

        public bool getStorageModulAvailable()
        {
            ALock35.License l = license;
            return l != null && l.StorageModulAvailable;
        }

        public bool getAcquisitionBotAvailable()
        {
            ALock35.License l = license;
            return l != null && l.AcquisitionBotAvailable;
        }

        public string getFeatureString()
        {
            ALock35.License l = license;
            // Feature numbers come back comma-separated with no spaces, for example "3,7,12", or
            // an empty string.
            return l == null || l.Features == null ? string.Empty : string.Join(",", l.Features);
        }

        public int getMaxBingMapsCalls()
        {
            ALock35.License l = license;
            return l == null ? 0 : l.MaxBingMapsCalls;
        }

        public int getRemainingDays()
        {
            ALock35.License l = license;
            if (l == null)
                return 0;
            // a licence without an expiry date does not run out
            if (!l.ExpirationDate.HasValue)
                return int.MaxValue;
            // Counts whole calendar days from today. An expiry tomorrow gives 1, an expiry today
            // gives 0, and one that has passed gives a negative span that is clamped to 0.
            return Math.Max(0, (int)(l.ExpirationDate.Value.Date - DateTime.Today).TotalDays);
        }

        public System.Nullable<System.DateTime> getExpirationDate()
        {
            ALock35.License l = license;
            return l == null ? null : l.ExpirationDate;
        }

        public bool validateKey(string key)
        {
            // Only checks the key against this machine's hardware key; nothing is stored and the
            // loaded licence is unchanged.
            return ALock35.License.Decode(key, hardwareKey) != null;
        }

        public string getLicenseKey()
        {
            lock (thisLock)
            {
                // Returns an empty string while the stored key does not decode, even if a key is
                // stored.
                return license == null ? string.Empty : licenseKey;
            }
        }

        #endregion

        #region Settings

        /// <summary>
        /// The update methods reread one setting from the registry into its static field. All
        /// sessions see the new value from then on.
        /// </summary>
        public void updateConnectionString()
        {
            loadConnectionString();
        }

        public void updateUMAddress()
        {
            loadUMAddress();
        }

        public void updateLicenseCenterAddress()
        {
            loadLicenseCenterAddress();
        }

        public void updateTortevexWebAddress()
        {
            loadTortevexWebAddress();
        }

        public void updateUpdateUrl()
        {
            loadUpdateUrl();
        }

        public void updateIsTerminalserverMode()
        {
            loadIsTerminalserverMode();
        }

        public string getUser()
        {
            // Unlike the other getters, this one reads the registry on every call instead of a
            // cached field.
            return getRegistryString("username");
        }

        public string getConnectionString()
        {
            return connectionString;
        }

        public string getUMAddress()
        {
            return umAddress;
        }

        public string getUMDnsIdentity()
        {
            return umDnsIdentity;
        }

        public string getUpdateUrl()
        {
            return updateUrl;
        }

        public bool getIsTerminalserverMode()
        {
            return isTerminalserverMode;
        }

        public string getTortevexWebAddress()
        {
            return tortevexWebAddress;
        }

        public string getTortevexWebDnsIdentity()
        {
            return tortevexWebDnsIdentity;
        }

        #endregion

        #region Bing

        public int getFreeBings()
        {
            // Clamped at 0. With a maximum of 1000 and 1003 calls this month the result is 0, not
            // -3.
            return Math.Max(0, getMaxBingMapsCalls() - getBingsCurrentMonth());
        }

        public int getBingsCurrentMonth()
        {
            lock (thisLock)
            {
                // A count from an earlier month reads as 0 even before binged resets it.
                return bingYear == DateTime.Today.Year && bingMonth == DateTime.Today.Month ? bingCount : 0;
            }
        }

        public void binged(int entryType, int userId, string userShort, string clientID)
        {
            lock (thisLock)
            {
                // The first call in a new month resets the count, so the count covers calendar
                // months, not rolling 30-day spans.
                if (bingYear != DateTime.Today.Year || bingMonth != DateTime.Today.Month)
                {
                    bingYear = DateTime.Today.Year;
                    bingMonth = DateTime.Today.Month;
                    bingCount = 0;
                }
                bingCount++;
            }
        }

        #endregion

        #region Clients

        // seats in use: the clients that are not sleeping
        private static int usedSeats()
        {
            // Caller must hold thisLock. A sleeping client keeps its table entry but frees its
            // seat.
            return clients.Values.Count(c => c.active && !c.sleeping);
        }

        private static bool hasFreeSeat()
        {
            ALock35.License l = license;
            // With no valid licence the maximum is 0, so no seat is ever free.
            return usedSeats() < (l == null ? 0 : l.MaxClients);
        }

        /// <summary>
        /// Registers the calling session as client ClientID with its callback channel, if it holds
        /// a seat already or a seat is free.
        /// </summary>
        private static bool registerClient(string ClientID, out bool maxClientReached)
        {
            // Taken before the lock, because it depends only on the current operation context, not
            // on the shared tables.
            IMivoVanClientCallback callback = OperationContext.Current.GetCallbackChannel<IMivoVanClientCallback>();
            lock (thisLock)
            {
                Client client;
                clients.TryGetValue(ClientID, out client);
                // A client that is already awake keeps its seat when it logs in again. A sleeping
                // or unknown client needs a free seat. For example, with MaxClients 5 and five
                // awake clients, a sixth ClientID is refused with maxClientReached set, and so is
                // a sleeping one that logs in again.
                bool holdsSeat = client != null && client.active && !client.sleeping;
                if (!holdsSeat && !hasFreeSeat())
                {
                    maxClientReached = true;
                    return false;
                }
                if (client == null)
                {
                    // uniqueId is made once per table entry and kept across later logins under the
                    // same ClientID.
                    client = new Client() { uniqueId = Guid.NewGuid().ToString(), clientID = ClientID };
                    clients.Add(ClientID, client);
                }
                // The callback is replaced on every login, so notices follow the client's newest
                // session.
                client.callback = callback;
                client.active = true;
                client.sleeping = false;
                maxClientReached = false;
                return true;
            }
        }

        /// <summary>
        /// Logs the client's user out, releases its locks and forgets it.
        /// </summary>
        private static bool dropClient(string ClientID)
        {
            // The user is logged out first, outside the lock, because logoutUser writes history
            // and sends notices. Then locks and the entry go in one locked step.
            logoutUser(ClientID);
            lock (thisLock)
            {
                releaseClientLocks(ClientID);
                return clients.Remove(ClientID);
            }
        }

        /// <summary>
        /// Sends a notice to the clients (all but exceptClientID) over their one-way callbacks;
        /// a client whose channel is dead is dropped.
        /// </summary>
        private static void notifyClients(string exceptClientID, Action<IMivoVanClientCallback> notice)
        {
            List<Client> receivers;
            lock (thisLock)
            {
                // The receivers are snapshotted under the lock and called outside it, so a slow
                // callback never holds up the other sessions. A null exceptClientID matches no
                // key, so every client receives the notice.
                receivers = clients.Values.Where(c => c.clientID != exceptClientID && c.callback != null).ToList();
            }
            foreach (Client client in receivers)
            {
                try
                {
                    // A channel that is not Opened is treated like a failed send, so the client is
                    // dropped without trying to send.
                    if (((ICommunicationObject)client.callback).State != CommunicationState.Opened)
                        throw new CommunicationObjectFaultedException("callback channel " + ((ICommunicationObject)client.callback).State);
                    notice(client.callback);
                }
                catch (Exception e)
                {
                    Logger.writeLine("Client " + client.clientID + " dropped: " + e.Message);
                    // If the dropped client had a user logged in, dropClient sends a logout notice
                    // to the remaining clients in turn.
                    dropClient(client.clientID);
                }
            }
        }

        public bool login(string ClientID)
        {
            bool maxClientReached;
            return registerClient(ClientID, out maxClientReached);
        }

        public bool tryLogin(string ClientID, System.Version clientVersion, out bool clientIncompatible, out string recommendedClientDownload, out bool maxClientReached)
        {
            // A client whose version is not allowed is refused before it could take a seat, and
            // maxClientReached is reported as false.
            recommendedClientDownload = newerClientDownload(clientVersion);
            clientIncompatible = recommendedClientDownload != null;
            if (clientIncompatible)
            {
                maxClientReached = false;
                return false;
            }
            // The out value is null inside newerClientDownload's answer but is handed back as an
            // empty string on the compatible path.
            recommendedClientDownload = string.Empty;
            return registerClient(ClientID, out maxClientReached);
        }

        /// <summary>
        /// The url of the newest client that the update service's version lookup (in its download
        /// folder) allows for the installed server version, if clientVersion is not among them;
        /// null if it is, or the lookup or the server version's entry is missing.
        /// </summary>
        private static string newerClientDownload(System.Version clientVersion)
        {
            // The lookup file sits in the share folder under the installation path stored in the
            // registry value Path.
            string file = Path.Combine(getRegistryString("Path"), RalbeRen.Core.FileShareName, "mneo_server_version_26.xml");
            if (!File.Exists(file))
                return null;
            XmlDocument lookup = new XmlDocument();
            // With no resolver, loading the file fetches no external entities or DTDs.
            lookup.XmlResolver = null;
            lookup.Load(file);
            // Picks the DorroLor entry whose version child text equals the registry value
            // ServerVersion exactly.
            XmlNode serverVersionNode = lookup.SelectSingleNode("/DorroLorLookup/DorroLor[version = '" + getRegistryString("ServerVersion") + "']");
            if (serverVersionNode == null)
                return null;
            System.Version maxVersion = null;
            string url = null;
            foreach (XmlNode n in serverVersionNode.SelectNodes("allowedClientVersion"))
            {
                System.Version ver;
                if (!System.Version.TryParse(n.InnerText, out ver))
                    continue;
                // An exact match means the client is allowed. System.Version equality also
                // compares component counts, so 2.1 does not equal 2.1.0.
                if (ver == clientVersion)
                    return null;
                // Otherwise the url of the highest parseable allowed version wins. With allowed
                // versions 2.1 and 2.3 and a client at 2.2, the url of 2.3 is returned. Entries
                // that do not parse are skipped, and if none parse the result is null, which
                // counts as compatible.
                if (maxVersion == null || ver > maxVersion)
                {
                    maxVersion = ver;
                    url = n.Attributes["url"].Value;
                }
            }
            return url;
        }

        public bool tryLogin2(string ClientID, System.Version clientVersion, out bool clientIncompatible, out string recommendedClientDownload, out bool maxClientReached, out int featurePacketNumber, out string featurePacketName, out int maxCompanies, out bool storageModulAvailable, out bool acquisitionBotAvailabel, out System.Collections.Generic.List<int> features)
        {
            // All licence outputs come from one snapshot of the licence and are filled in even
            // when the login itself is refused.
            ALock35.License l = license;
            featurePacketNumber = l == null ? 0 : l.FeaturePacketNumber;
            featurePacketName = l == null || l.FeaturePacketName == null ? string.Empty : l.FeaturePacketName;
            maxCompanies = l == null ? 0 : l.MaxCompanies;
            storageModulAvailable = l != null && l.StorageModulAvailable;
            acquisitionBotAvailabel = l != null && l.AcquisitionBotAvailable;
            features = l == null || l.Features == null ? new List<int>() : new List<int>(l.Features);
            return tryLogin(ClientID, clientVersion, out clientIncompatible, out recommendedClientDownload, out maxClientReached);
        }

        public bool test()
        {
            return true;
        }

        public bool logout(string ClientID)
        {
            return dropClient(ClientID);
        }

        public bool heartBeat(string ClientID)
        {
            lock (thisLock)
            {
                // False once the client logged out, was kicked or dropped, or after shutdown;
                // sleeping clients still answer true.
                return clients.ContainsKey(ClientID);
            }
        }

        public void setSleepMode(string ClientId)
        {
            lock (thisLock)
            {
                Client client;
                // An unknown ClientId is ignored. Sleeping frees the seat at once, so another
                // client can log in.
                if (clients.TryGetValue(ClientId, out client))
                    client.sleeping = true;
            }
        }

        public bool setAwakeMode(string ClientID)
        {
            lock (thisLock)
            {
                Client client;
                if (!clients.TryGetValue(ClientID, out client))
                    return false;
                // Waking needs a free seat. If all seats were taken while it slept, it returns
                // false and the client stays asleep. An awake client returns true without a seat
                // check.
                if (client.sleeping)
                {
                    if (!hasFreeSeat())
                        return false;
                    client.sleeping = false;
                }
                return true;
            }
        }

        public int getCurrentClientCount()
        {
            lock (thisLock)
            {
                return usedSeats();
            }
        }

        public bool ForceKickClient(string ClientId)
        {
            Client client;
            // The client is looked up under the lock, but the shutdown callback runs outside it.
            lock (thisLock)
            {
                if (!clients.TryGetValue(ClientId, out client))
                    return false;
            }
            try
            {
                // A failed shutdown call is only logged; the client is dropped either way and true
                // is returned.
                client.callback.ForceShutdown();
            }
            catch (Exception e)
            {
                Logger.writeLine("ForceShutdown to " + ClientId + " failed: " + e.Message);
            }
            dropClient(ClientId);
            return true;
        }

        #endregion

        #region Users

        public bool UserLogin(string ClientID, int userId, int companyIdd, string username, out bool alreadyLoggedIn)
        {
            string alreadyLoggedInClientId;
            return UserLogin2(ClientID, userId, companyIdd, username, out alreadyLoggedIn, out alreadyLoggedInClientId);
        }

        public bool UserLogin2(string ClientID, int userId, int companyIdd, string username, out bool alreadyLoggedIn, out string alreadyLoggedInClientId)
        {
            lock (thisLock)
            {
                alreadyLoggedIn = false;
                alreadyLoggedInClientId = null;

                Client client;
                if (!clients.TryGetValue(ClientID, out client))
                    return false;

                // A user id may be logged in at only one client. The same client logging in again,
                // even as another user, overwrites its own entry without a logout entry.
                Client other = clients.Values.FirstOrDefault(c => c.clientID != ClientID && c.userId == userId);
                if (other != null)
                {
                    alreadyLoggedIn = true;
                    alreadyLoggedInClientId = other.clientID;
                    return false;
                }

                client.userId = userId;
                client.companyId = companyIdd;
                client.userName = username;
                client.lastUserLogin = DateTime.Now;
            }

            // History is written and other clients are notified after the lock is released, using
            // values captured while it was held.
            History.createEntry(History.HistoryEntryType.LOGIN, userId, companyIdd, 0, username, connectionString);
            notifyClients(ClientID, callback => callback.NotifyUserLoggedIn(username));
            return true;
        }

        private static void logoutUser(string ClientID)
        {
            int userId;
            int companyId;
            string userName;
            lock (thisLock)
            {
                Client client;
                // Returns early when the client is unknown or has no user logged in, so repeated
                // logouts write no extra history.
                if (!clients.TryGetValue(ClientID, out client) || client.userId == -1)
                    return;
                userId = client.userId;
                companyId = client.companyId;
                userName = client.userName;
                // The user fields are cleared under the lock before the history and notice go out,
                // so a concurrent call cannot log the same user out twice.
                client.userId = -1;
                client.companyId = -1;
                client.userName = null;
            }

            History.createEntry(History.HistoryEntryType.LOGOUT, userId, companyId, 0, userName, connectionString);
            notifyClients(ClientID, callback => callback.NotifyUserLoggedOut(userName));
        }

        public void UserLogout(string ClientID)
        {
            logoutUser(ClientID);
        }

        public System.Collections.Generic.List<User> GetLoggedInUsers()
        {
            lock (thisLock)
            {
                // Returns fresh User copies built under the lock, so callers never hold live table
                // entries.
                return clients.Values.Where(c => c.userId != -1).Select(c => new User()
                {
                    UniqueId = c.uniqueId,
                    ClientId = c.clientID,
                    Username = c.userName,
                    UserId = c.userId,
                    CompanyId = c.companyId,
                    Active = c.active,
                    Sleeping = c.sleeping,
                    LastUserLogin = c.lastUserLogin
                }).ToList();
            }
        }

        #endregion

        #region Locks

        public LockResult getLock(string ClientId, string userName, LockTypeEnum lockType, string objectId)
        {
            lock (thisLock)
            {
                // A lock is unique per lock type and object id, whichever company or user holds
                // it.
                var key = Tuple.Create(lockType, objectId);
                Lock existing;
                if (locks.TryGetValue(key, out existing))
                {
                    // Held by another client: refused, with the holder's lockId and userName so
                    // the caller can show who holds it.
                    if (existing.clientID != ClientId)
                        return new LockResult() { lockAquired = false, lockId = existing.lockId, userName = existing.userName };

                    // The same client asking again keeps its lock, has lastAcquired refreshed and
                    // gets lockWasAlreadyAquired set.
                    existing.lastAcquired = DateTime.Now;
                    return new LockResult() { lockAquired = true, lockWasAlreadyAquired = true, lockId = existing.lockId, userName = existing.userName };
                }

                Client client;
                // An unregistered client can still take a lock; the lock then gets company id -1.
                clients.TryGetValue(ClientId, out client);
                Lock newLock = new Lock()
                {
                    clientID = ClientId,
                    lockType = lockType,
                    objectId = objectId,
                    userName = userName,
                    companyId = client == null ? -1 : client.companyId
                };
                locks.Add(key, newLock);
                return new LockResult() { lockAquired = true, lockId = newLock.lockId, userName = newLock.userName };
            }
        }

        public bool releaseLock(string ClientId, LockTypeEnum lockType, string objectId)
        {
            lock (thisLock)
            {
                var key = Tuple.Create(lockType, objectId);
                Lock existing;
                // Only the owning client can release by type and id; a foreign or missing lock
                // gives false.
                if (!locks.TryGetValue(key, out existing) || existing.clientID != ClientId)
                    return false;
                return locks.Remove(key);
            }
        }

        public bool releaseLockByLockId(string lockId)
        {
            lock (thisLock)
            {
                // Any caller may release by lockId. When no lock matches, FirstOrDefault yields a
                // default pair whose Value is null, and the method returns false.
                var entry = locks.FirstOrDefault(l => l.Value.lockId == lockId);
                return entry.Value != null && locks.Remove(entry.Key);
            }
        }

        /// <summary>
        /// Caller must hold thisLock. The matching keys are copied into a list first, because
        /// removing entries while the dictionary is enumerated would throw.
        /// </summary>
        private static void releaseClientLocks(string ClientId)
        {
            foreach (var key in locks.Where(l => l.Value.clientID == ClientId).Select(l => l.Key).ToList())
                locks.Remove(key);
        }

        public void releaseAllClientLocks(string ClientId)
        {
            lock (thisLock)
            {
                releaseClientLocks(ClientId);
            }
        }

        public System.Collections.Generic.List<Lock> getActiveLocks()
        {
            lock (thisLock)
            {
                // Hands out copies, so callers can't change the live locks.
                return locks.Values.Select(l => l.GetCopy()).ToList();
            }
        }

        #endregion

        #region Notices

        public void broadcastMessage(string message)
        {
            // A null exceptClientID sends the message to every registered client, including the
            // one that asked for it.
            notifyClients(null, callback => callback.NotifyUserWroteMessage(MivoVanLicenseService.eventSource, message));
        }

        public void calendarUpdated(string ClientId, int companyId)
        {
            // The time is taken once, so every receiver gets the same change time; the client that
            // made the change is left out.
            DateTime timeOfChange = DateTime.Now;
            notifyClients(ClientId, callback => callback.NotifyMivoVanCalendarUpdate(companyId, timeOfChange));
        }

        public void dispoFoldersUpdated(string ClientId, int companyId)
        {
            DateTime timeOfChange = DateTime.Now;
            notifyClients(ClientId, callback => callback.NotifyMivoVanDispoFolderUpdate(companyId, timeOfChange));
        }

        #endregion
    }
}
