using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using LicenseService;
using LicenseService.DataLayer;
using Microsoft.Win32;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// A client of the licence service as the server manager and the MivoVan clients use it: a
    /// duplex channel whose callbacks are recorded.
    /// </summary>
    public sealed class LicenseServiceClient : IMivoVanClientCallback, IDisposable
    {
        /// <summary>
        /// Created once in the constructor; the tests make every service call through this channel.
        /// </summary>
        public readonly ILicenseService Proxy;
        /// <summary>
        /// Each callback appends a line such as "LoggedIn anna" or "Calendar 3". Callbacks can
        /// arrive on other threads, so Add and WaitFor both lock this list and use it as their
        /// monitor.
        /// </summary>
        public readonly List<string> Notices = new List<string>();
        /// <summary>
        /// Owns the channel behind Proxy; Dispose aborts it, which ends Proxy too.
        /// </summary>
        private readonly DuplexChannelFactory<ILicenseService> m_factory;

        public LicenseServiceClient(string address)
        {
            // InstanceContext(this) makes this object the callback target. The binding comes from
            // the same Binding() the host uses, so both ends agree on security mode and message
            // sizes.
            m_factory = new DuplexChannelFactory<ILicenseService>(new InstanceContext(this), LicenseServiceHost.Binding(), new EndpointAddress(address));
            Proxy = m_factory.CreateChannel();
            // The ambient transaction is cleared after CreateChannel, so a test's own SQL on this
            // thread does not enlist in it.
            LicenseServiceHost.ClearLeakedTransaction();
        }

        private void Add(string notice)
        {
            lock (Notices)
            {
                // PulseAll wakes every waiter, each of which waits for its own notice and checks
                // again.
                Notices.Add(notice);
                Monitor.PulseAll(Notices);
            }
        }

        /// <summary>Waits up to five seconds for a notice.</summary>
        public bool WaitFor(string notice)
        {
            lock (Notices)
            {
                // The deadline is fixed once, so wakeups for other notices do not extend the wait.
                // For example, an unrelated notice at 2 s loops back with about 3 s left.
                DateTime end = DateTime.UtcNow.AddSeconds(5);
                while (!Notices.Contains(notice))
                {
                    TimeSpan left = end - DateTime.UtcNow;
                    // Monitor.Wait throws on a negative timeout, hence the left <= Zero check
                    // first. A false from Wait means the time ran out, and one final Contains
                    // settles the answer.
                    if (left <= TimeSpan.Zero || !Monitor.Wait(Notices, left))
                        return Notices.Contains(notice);
                }
                // A notice already present before the first wait returns true without waiting.
                return true;
            }
        }

        public void NotifyUserLoggedIn(string userName) { Add("LoggedIn " + userName); }
        public void NotifyUserLoggedOut(string userName) { Add("LoggedOut " + userName); }
        public void NotifyUserWroteMessage(string userName, string message) { Add("Message " + userName + ": " + message); }
        public void NotifyMivoVanCalendarUpdate(int companyId, DateTime timeOfChange) { Add("Calendar " + companyId); }
        public void NotifyMivoVanDispoFolderUpdate(int companyId, DateTime timeOfChange) { Add("DispoFolder " + companyId); }
        public void ForceShutdown() { Add("ForceShutdown"); }

        public void Dispose()
        {
            // Mono's duplex channel never finishes Close (it times out); Abort ends the connection.
            m_factory.Abort();
        }
    }

    /// <summary>
    /// Sets values of the licence service's registry key and puts the earlier values back.
    /// </summary>
    public sealed class RegistryValues : IDisposable
    {
        /// <summary>
        /// Maps each value name to its value before the first Set, with null meaning that the key
        /// or the value was absent.
        /// </summary>
        private readonly Dictionary<string, object> m_saved = new Dictionary<string, object>();

        public void Set(string name, string value)
        {
            // Keep runs before the write, so what is saved is the earlier value and not the new
            // one.
            Keep(name);
            UpdateServer.SetRegistry(name, value);
        }

        /// <summary>Remembers the value to put back, once.</summary>
        public void Keep(string name)
        {
            // Only the first call per name saves anything. After Set("Key", "a") and then
            // Set("Key", "b"), Dispose restores the value from before "a", not "a".
            if (!m_saved.ContainsKey(name))
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(UpdateServer.RegistryPath))
                {
                    m_saved[name] = key == null ? null : key.GetValue(name);
                }
            }
        }

        public void Dispose()
        {
            // CreateSubKey also opens the key when it already exists. A saved null deletes the
            // value, and false keeps a missing value from throwing.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(UpdateServer.RegistryPath))
            {
                foreach (var saved in m_saved)
                {
                    if (saved.Value == null)
                        key.DeleteValue(saved.Key, false);
                    else
                        key.SetValue(saved.Key, saved.Value);
                }
            }
        }
    }

    /// <summary>
    /// A ServiceHost of the real LicenseService on a free port of this machine, and the licence
    /// center stand-in beside it.
    /// </summary>
    public sealed class LicenseServiceHost : IDisposable
    {
        public readonly string Address;
        public readonly string LicenseCenterAddress;
        private readonly ServiceHost m_host;
        private readonly ServiceHost m_licenseCenter;

        /// <summary>
        /// Used by both the host's endpoint and every client; 67108864 bytes is 64 MiB for the
        /// message, buffer, array and string limits.
        /// </summary>
        public static NetTcpBinding Binding()
        {
            // as the service's App.config has it
            var binding = new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = 67108864, MaxBufferSize = 67108864 };
            binding.ReaderQuotas.MaxArrayLength = 67108864;
            binding.ReaderQuotas.MaxStringContentLength = 67108864;
            return binding;
        }

        /// <summary>
        /// Mono's transaction-flow channel leaves an ambient transaction on the thread that opens a
        /// host or a client; SQL on this thread would enlist in it.
        /// </summary>
        public static void ClearLeakedTransaction()
        {
            // Setting Current to null detaches the ambient transaction from this thread only.
            System.Transactions.Transaction.Current = null;
        }

        /// <summary>
        /// Waits up to five seconds for condition. Mono runs a one-way call (the update... and
        /// sleep operations, binged) beside the calls that follow it, not before them.
        /// </summary>
        public static bool WaitUntil(Func<bool> condition)
        {
            // Not asked again once it holds: an ask can open a session (getNewLicense, one with the
            // licence center), and one right behind another is what Mono's listener loses (FormDriver).
            for (int i = 0; i < 50; i++)
            {
                if (condition())
                    return true;
                Thread.Sleep(100);
            }
            // A last check after the fifty 100 ms sleeps of about five seconds, so a condition
            // that turns true during the final sleep still counts.
            return condition();
        }

        public LicenseServiceHost()
        {
            Address = "net.tcp://localhost:" + UpdateServer.FreePort() + "/MivoVanLicenseService";
            LicenseCenterAddress = "net.tcp://127.0.0.1:" + UpdateServer.FreePort() + "/LicenseCenter";
            m_licenseCenter = LicenseCenterStandIn.Program.Open(LicenseCenterAddress);
            m_host = new ServiceHost(typeof(LicenseService.LicenseService));
            m_host.AddServiceEndpoint(typeof(ILicenseService), Binding(), Address);
            m_host.Open();
            // Clears the transaction that opening the host left on this thread.
            ClearLeakedTransaction();
        }

        public LicenseServiceClient Connect()
        {
            return new LicenseServiceClient(Address);
        }

        public void Dispose()
        {
            LicenseService.LicenseService.shutdown();
            m_host.Abort();
            m_licenseCenter.Abort();
        }
    }

    /// <summary>
    /// Classes in the same xUnit collection never run in parallel, so no two tests change the
    /// service's registry key at once.
    /// </summary>
    [Collection("registry")]
    public class LicenseServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets fresh ports, a fresh host
        /// and its own registry saver.
        /// </summary>
        private readonly LicenseServiceHost m_host = new LicenseServiceHost();
        private readonly List<LicenseServiceClient> m_clients = new List<LicenseServiceClient>();
        private readonly RegistryValues m_registry = new RegistryValues();

        public LicenseServiceTests()
        {
            // Runs after the field initializers, so the static shutdown comes after this test's
            // host has opened.
            LicenseService.LicenseService.shutdown();
        }

        public void Dispose()
        {
            // Clients are aborted before the host goes down, and the registry is restored last,
            // after nothing uses it any more.
            foreach (LicenseServiceClient client in m_clients)
                client.Dispose();
            m_host.Dispose();
            m_registry.Dispose();
        }

        private LicenseServiceClient Connect()
        {
            LicenseServiceClient client = m_host.Connect();
            // Kept so that Dispose can abort every client a test opened.
            m_clients.Add(client);
            return client;
        }

        [Fact]
        public void LicenceValuesAreAllNoLicence()
        {
            // With a key that is no licence, every licence query returns its empty value: false,
            // 0, an empty string, or null for the expiry date.
            m_registry.Set("Key", "not-a-licence");
            ILicenseService proxy = Connect().Proxy;
            proxy.updateLicenseKey();

            Assert.False(proxy.isLicenseKeyValid());
            Assert.False(proxy.validateKey("not-a-licence"));
            Assert.Equal(string.Empty, proxy.getLicenseKey());
            Assert.Equal(0, proxy.getMaxClients());
            Assert.Equal(0, proxy.getMaxCompanies());
            Assert.Equal(0, proxy.getFeaturePacketNumber());
            Assert.False(proxy.getStorageModulAvailable());
            Assert.False(proxy.getAcquisitionBotAvailable());
            Assert.Equal(string.Empty, proxy.getFeatureString());
            Assert.Equal(0, proxy.getMaxBingMapsCalls());
            Assert.Equal(0, proxy.getRemainingDays());
            Assert.Null(proxy.getExpirationDate());
        }

        [Fact]
        public void GetNewLicenseIsRefusedByTheLicenceCenter()
        {
            m_registry.Set("Key", "not-a-licence");
            m_registry.Set("licenseCenterAddress", m_host.LicenseCenterAddress);
            ILicenseService proxy = Connect().Proxy;
            proxy.updateLicenseCenterAddress();
            // update... is one-way, so the test polls the service's private static
            // licenseCenterAddress by reflection until the new address has been read.
            Assert.True(LicenseServiceHost.WaitUntil(() => (string)typeof(LicenseService.LicenseService).GetField("licenseCenterAddress", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null) == m_host.LicenseCenterAddress));

            Assert.Equal(LicenseCenterStandIn.LicenseCenter.NoLicense, proxy.getNewLicense());
            Assert.False(proxy.isLicenseKeyValid());
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(UpdateServer.RegistryPath))
            {
                Assert.Equal("not-a-licence", key.GetValue("Key"));
            }
        }

        [Fact]
        public void GetNewLicenseFaultsWhenTheLicenceCenterIsUnreachable()
        {
            // A fresh port that nothing in this test listens on.
            string unreachable = "net.tcp://127.0.0.1:" + UpdateServer.FreePort() + "/LicenseCenter";
            m_registry.Set("licenseCenterAddress", unreachable);
            ILicenseService proxy = Connect().Proxy;
            proxy.updateLicenseCenterAddress();
            Assert.True(LicenseServiceHost.WaitUntil(() => (string)typeof(LicenseService.LicenseService).GetField("licenseCenterAddress", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null) == unreachable));

            // The failure reaches the caller as a fault, and the service still answers test()
            // afterwards.
            Assert.Throws<FaultException>(() => proxy.getNewLicense());
            Assert.True(proxy.test());
        }

        [Fact]
        public void LoginAndTryLoginAreRefusedForWantOfSeats()
        {
            LicenseServiceClient client = Connect();
            ILicenseService proxy = client.Proxy;
            bool clientIncompatible, maxClientReached, storageModulAvailable, acquisitionBotAvailable;
            string recommendedClientDownload, featurePacketName;
            int featurePacketNumber, maxCompanies;
            List<int> features;

            // Without a licence there are no seats: login and both tryLogin forms fail with
            // maxClientReached, and the heartbeat and client count show no session.
            Assert.False(proxy.login("client-a"));
            // Version 26.0 is not reported incompatible here, so the refusal comes from the seat
            // check alone.
            Assert.False(proxy.tryLogin("client-a", new Version(26, 0), out clientIncompatible, out recommendedClientDownload, out maxClientReached));
            Assert.True(maxClientReached);
            Assert.False(clientIncompatible);
            Assert.False(proxy.tryLogin2("client-a", new Version(26, 0), out clientIncompatible, out recommendedClientDownload, out maxClientReached,
                out featurePacketNumber, out featurePacketName, out maxCompanies, out storageModulAvailable, out acquisitionBotAvailable, out features));
            Assert.True(maxClientReached);
            Assert.Equal(0, featurePacketNumber);
            Assert.Equal(string.Empty, featurePacketName);
            Assert.Equal(0, maxCompanies);
            Assert.False(storageModulAvailable);
            Assert.False(acquisitionBotAvailable);
            Assert.Empty(features);
            Assert.False(proxy.heartBeat("client-a"));
            Assert.Equal(0, proxy.getCurrentClientCount());

            // Without a seat the client has no session: no user logs in on it, it can't wake, and
            // no notice reaches it.
            bool alreadyLoggedIn;
            Assert.False(proxy.UserLogin("client-a", 5, 1, "anna", out alreadyLoggedIn));
            Assert.False(alreadyLoggedIn);
            Assert.Empty(proxy.GetLoggedInUsers());
            Assert.False(proxy.setAwakeMode("client-a"));
            Assert.False(proxy.ForceKickClient("client-a"));
            proxy.broadcastMessage("Server restarts at 18:00");
            // WaitFor returns false once its five seconds are over, because the broadcast reached
            // no client.
            Assert.False(client.WaitFor("Message MivoVanLicenseService: Server restarts at 18:00"));
        }

        [Fact]
        public void TryLoginPointsAClientTheVersionLookupDoesNotAllowToTheNewestAllowedClient()
        {
            string dir = SqlServerStandIn.TempFolder();
            Directory.CreateDirectory(Path.Combine(dir, RalbeRen.Core.FileShareName));
            File.WriteAllText(Path.Combine(dir, RalbeRen.Core.FileShareName, "mneo_server_version_26.xml"),
                "<DorroLorLookup><DorroLor><version>26.1.0.0</version>" +
                "<allowedClientVersion md5=\"00\" url=\"http://127.0.0.1/MivoVanClient_1_2_0_0.exe\">1.2.0.0</allowedClientVersion>" +
                "<allowedClientVersion md5=\"00\" url=\"http://127.0.0.1/MivoVanClient_1_1_0_0.exe\">1.1.0.0</allowedClientVersion>" +
                "</DorroLor></DorroLorLookup>");
            m_registry.Set("Path", dir);
            m_registry.Set("ServerVersion", "26.1.0.0");
            ILicenseService proxy = Connect().Proxy;
            bool clientIncompatible, maxClientReached;
            string recommendedClientDownload;

            Assert.False(proxy.tryLogin("client-a", new Version(0, 1, 0, 0), out clientIncompatible, out recommendedClientDownload, out maxClientReached));
            Assert.True(clientIncompatible);
            Assert.Equal("http://127.0.0.1/MivoVanClient_1_2_0_0.exe", recommendedClientDownload);
            Assert.False(maxClientReached);

            // An allowed client reaches the seat check, and finds no seat without a licence.
            Assert.False(proxy.tryLogin("client-a", new Version(1, 2, 0, 0), out clientIncompatible, out recommendedClientDownload, out maxClientReached));
            Assert.False(clientIncompatible);
            Assert.Equal(string.Empty, recommendedClientDownload);
            Assert.True(maxClientReached);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void SettingsAreReadAndReReadOnUpdate()
        {
            // A fresh stamp makes every value unique, so values left by an earlier test cannot
            // satisfy the wait.
            string stamp = Guid.NewGuid().ToString("N");
            m_registry.Set("connectionString", "Data Source=db-" + stamp);
            m_registry.Set("umAddress", "net.tcp://um-" + stamp);
            m_registry.Set("umDnsIdentity", "um-id-" + stamp);
            m_registry.Set("tortevexWebAddress", "http://tw-" + stamp);
            m_registry.Set("tortevexWebDnsIdentity", "tw-id-" + stamp);
            m_registry.Set("updateUrl", "http://update-" + stamp + "/");
            m_registry.Set("terminalserver_mode", "1");
            m_registry.Set("username", "licensee-" + stamp);
            ILicenseService proxy = Connect().Proxy;

            proxy.updateConnectionString();
            proxy.updateUMAddress();
            proxy.updateTortevexWebAddress();
            proxy.updateUpdateUrl();
            proxy.updateIsTerminalserverMode();

            // The wait covers the five values that the update calls change. The asserts then check
            // each of them again, along with the two DNS identities and the user.
            Assert.True(LicenseServiceHost.WaitUntil(() => proxy.getConnectionString() == "Data Source=db-" + stamp && proxy.getUMAddress() == "net.tcp://um-" + stamp
                && proxy.getTortevexWebAddress() == "http://tw-" + stamp && proxy.getUpdateUrl() == "http://update-" + stamp + "/" && proxy.getIsTerminalserverMode()));
            Assert.Equal("Data Source=db-" + stamp, proxy.getConnectionString());
            Assert.Equal("net.tcp://um-" + stamp, proxy.getUMAddress());
            Assert.Equal("um-id-" + stamp, proxy.getUMDnsIdentity());
            Assert.Equal("http://tw-" + stamp, proxy.getTortevexWebAddress());
            Assert.Equal("tw-id-" + stamp, proxy.getTortevexWebDnsIdentity());
            Assert.Equal("http://update-" + stamp + "/", proxy.getUpdateUrl());
            Assert.True(proxy.getIsTerminalserverMode());
            Assert.Equal("licensee-" + stamp, proxy.getUser());

            // Changing the registry alone leaves the service's value as read. Only
            // updateIsTerminalserverMode picks up the 0.
            m_registry.Set("terminalserver_mode", "0");
            Assert.True(proxy.getIsTerminalserverMode());
            proxy.updateIsTerminalserverMode();
            Assert.True(LicenseServiceHost.WaitUntil(() => !proxy.getIsTerminalserverMode()));
        }

        [Fact]
        public void BingsAreCountedPerMonth()
        {
            LicenseServiceClient client = Connect();
            // The monthly count may already be nonzero, so the test checks for before + 2 rather
            // than an absolute count.
            int before = client.Proxy.getBingsCurrentMonth();

            // binged is one-way, so the two counts land some time after these calls return; the
            // WaitUntil below covers that.
            client.Proxy.binged(1, 5, "AN", "client-a");
            client.Proxy.binged(1, 5, "AN", "client-a");

            Assert.True(LicenseServiceHost.WaitUntil(() => client.Proxy.getBingsCurrentMonth() == before + 2));
            Assert.Equal(0, client.Proxy.getFreeBings());
        }

        [Fact]
        public void LocksAreKeyedByLockTypeAndObjectId()
        {
            ILicenseService proxy = Connect().Proxy;

            // Locks are keyed by lock type and object id. The same client asking again gets the
            // same lockId with lockWasAlreadyAquired set.
            LockResult first = proxy.getLock("client-a", "anna", LockTypeEnum.TOUR, "42");
            Assert.True(first.lockAquired);
            Assert.False(first.lockWasAlreadyAquired);

            LockResult again = proxy.getLock("client-a", "anna", LockTypeEnum.TOUR, "42");
            Assert.True(again.lockAquired);
            Assert.True(again.lockWasAlreadyAquired);
            Assert.Equal(first.lockId, again.lockId);

            // Another client is refused and told the holder's lockId and user name.
            LockResult refused = proxy.getLock("client-b", "bert", LockTypeEnum.TOUR, "42");
            Assert.False(refused.lockAquired);
            Assert.Equal(first.lockId, refused.lockId);
            Assert.Equal("anna", refused.userName);

            // The same object id under another lock type is a separate lock with its own id.
            LockResult otherType = proxy.getLock("client-b", "bert", LockTypeEnum.OFFER, "42");
            Assert.True(otherType.lockAquired);
            Assert.NotEqual(first.lockId, otherType.lockId);

            List<Lock> active = proxy.getActiveLocks();
            Assert.Equal(2, active.Count);
            Lock tour = active.Find(l => l.lockType == LockTypeEnum.TOUR);
            Assert.Equal("client-a", tour.clientID);
            Assert.Equal("42", tour.objectId);
            Assert.Equal("anna", tour.userName);

            // A release succeeds only for the holding client and the matching type, and a second
            // release of the same lock returns false.
            Assert.False(proxy.releaseLock("client-b", LockTypeEnum.TOUR, "42"));
            Assert.False(proxy.releaseLock("client-a", LockTypeEnum.OFFER, "42"));
            Assert.True(proxy.releaseLock("client-a", LockTypeEnum.TOUR, "42"));
            Assert.False(proxy.releaseLock("client-a", LockTypeEnum.TOUR, "42"));
            Assert.True(proxy.getLock("client-b", "bert", LockTypeEnum.TOUR, "42").lockAquired);

            // Releasing by id also works only once.
            Assert.True(proxy.releaseLockByLockId(otherType.lockId));
            Assert.False(proxy.releaseLockByLockId(otherType.lockId));
            proxy.getLock("client-b", "bert", LockTypeEnum.BILL, "7");
            proxy.getLock("client-c", "carl", LockTypeEnum.BILL, "8");
            // client-b now holds TOUR 42 and BILL 7. Releasing all of its locks leaves client-c's
            // BILL 8 as the only one.
            proxy.releaseAllClientLocks("client-b");
            Lock remaining = Assert.Single(proxy.getActiveLocks());
            Assert.Equal("client-c", remaining.clientID);
        }

        [Fact]
        public void LogoutReleasesTheClientsLocks()
        {
            ILicenseService proxy = Connect().Proxy;
            Assert.True(proxy.getLock("client-a", "anna", LockTypeEnum.CUSTOMER, "3").lockAquired);

            // logout returns false for a client without a seat, yet the check below shows that its
            // locks are gone.
            Assert.False(proxy.logout("client-a"));

            ILicenseService other = Connect().Proxy;
            Assert.Empty(other.getActiveLocks());
            Assert.False(other.heartBeat("client-a"));
        }

    }
}

namespace Backend.Tests
{
    /// <summary>
    /// The licence service's database work (History rows, the saves) against the SQL Server
    /// stand-in, in a database of its own restored from mneodb.BAK.
    /// </summary>
    [Collection("registry")]
    public class LicenseServiceDatabaseTests : IClassFixture<SqlServerStandIn>, IDisposable
    {
        /// <summary>
        /// The tbl_adresse columns the tests send. AddressTable derives each column's type from its
        /// name.
        /// </summary>
        private static readonly string[] AddressColumns = { "typ", "vorname", "nachname", "strasse", "plz", "postfach", "ort", "email", "website",
            "telefon1", "telefon2", "telefon3", "telefon4", "telefon5", "fax1", "fax2", "fax3", "fax4", "fax5", "tbl_land_id", "titel", "tbl_anrede_id",
            "nachname2", "nachname3", "nachname4", "nachname5", "firma", "stadtteil", "geoX", "geoY", "locId", "sichtbar", "geo_manuell" };

        private readonly LicenseServiceHost m_host = new LicenseServiceHost();
        private readonly LicenseServiceClient m_client;
        private readonly string m_connectionString;
        private readonly RegistryValues m_registry = new RegistryValues();

        public LicenseServiceDatabaseTests()
        {
            LicenseService.LicenseService.shutdown();
            // "lic" plus 32 hex digits gives each test instance a database of its own.
            string name = "lic" + Guid.NewGuid().ToString("N");
            string dir = SqlServerStandIn.TempFolder();
            using (var con = new SqlConnection(SqlServerStandIn.Master))
            {
                con.Open();
                // MOVE gives the copy's data and log files new paths in the temp folder, and
                // REPLACE lets the restore overwrite an existing database.
                var restore = new SqlCommand("RESTORE DATABASE @name FROM DISK = @disk WITH MOVE N'mneodb' TO @mdf, MOVE N'mneodb_log' TO @ldf, REPLACE", con);
                restore.Parameters.AddWithValue("@name", name);
                restore.Parameters.AddWithValue("@disk", System.IO.Path.Combine(SqlServerStandIn.RepoRoot, "SetupMivoVanDB", "mneodb.BAK"));
                restore.Parameters.AddWithValue("@mdf", dir + name + ".mdf");
                restore.Parameters.AddWithValue("@ldf", dir + name + "_log.ldf");
                restore.ExecuteNonQuery();
            }
            // The service receives this connection string with every save call. Scalar uses the
            // same string to read back what was written.
            m_connectionString = SqlServerStandIn.Database(name);
            m_client = m_host.Connect();
        }

        public void Dispose()
        {
            m_client.Dispose();
            m_host.Dispose();
            m_registry.Dispose();
        }

        private object Scalar(string sql, params object[] values)
        {
            using (var con = new SqlConnection(m_connectionString))
            {
                con.Open();
                var command = new SqlCommand(sql, con);
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                return command.ExecuteScalar();
            }
        }

        private static DataTable AddressTable()
        {
            var table = new DataTable("tbl_adresse");
            DataColumn id = table.Columns.Add("id", typeof(int));
            // New rows get ids -1, -2 and so on, which cannot clash with database ids. The tests
            // expect positive ids after a save.
            id.AutoIncrement = true;
            id.AutoIncrementSeed = -1;
            id.AutoIncrementStep = -1;
            table.PrimaryKey = new[] { id };
            foreach (string column in AddressColumns)
            {
                // geoX and geoY become double; geo_manuell and sichtbar become bool; typ,
                // tbl_land_id and tbl_anrede_id become int. Everything else is a string, locId
                // included, since it does not end in "_id".
                Type type = column.StartsWith("geo") && column != "geo_manuell" ? typeof(double)
                    : column == "sichtbar" || column == "geo_manuell" ? typeof(bool)
                    : column == "typ" || column.EndsWith("_id") ? typeof(int) : typeof(string);
                table.Columns.Add(column, type);
            }
            return table;
        }

        private static DataRow AddAddress(DataTable table, string firstName, string lastName)
        {
            // Only typ, the names, ort, geoX and sichtbar are set; every other column stays
            // DBNull.
            DataRow row = table.NewRow();
            row["typ"] = 1;
            row["vorname"] = firstName;
            row["nachname"] = lastName;
            row["ort"] = "Köln";
            row["geoX"] = 6.95;
            row["sichtbar"] = true;
            table.Rows.Add(row);
            return row;
        }

        [Fact]
        public void SaveWritesNewAddressesAndReturnsTheirIdsThenUpdatesAndDeletes()
        {
            var ds = new DataSet("Ds_Address");
            DataTable table = AddressTable();
            ds.Tables.Add(table);
            AddAddress(table, "Anna", "Berg");
            // The apostrophe in O'Neil is read back below to check that the name is stored as
            // written.
            AddAddress(table, "Bert", "O'Neil");

            // The DataSet travels as bytes in both directions. The returned set carries the ids
            // the database assigned.
            DataSet saved = DLHelpers.GetDataSetFromBytes<DataSet>(m_client.Proxy.SaveCustomerDamage(m_connectionString, DLHelpers.GetBytesFromDataSet(ds)));

            DataTable savedTable = saved.Tables["tbl_adresse"];
            Assert.Equal(2, savedTable.Rows.Count);
            int annaId = (int)savedTable.Select("vorname = 'Anna'")[0]["id"];
            int bertId = (int)savedTable.Select("vorname = 'Bert'")[0]["id"];
            Assert.True(annaId > 0);
            Assert.True(bertId > 0);
            Assert.Equal("Berg", Scalar("SELECT nachname FROM tbl_adresse WHERE id = @p0", annaId));
            Assert.Equal("O'Neil", Scalar("SELECT nachname FROM tbl_adresse WHERE id = @p0", bertId));

            // The returned rows are edited and deleted, then sent through SaveTour, a different
            // save operation, to check the update and the delete.
            savedTable.Select("vorname = 'Anna'")[0]["ort"] = "Bonn";
            savedTable.Select("vorname = 'Bert'")[0].Delete();
            DataSet second = DLHelpers.GetDataSetFromBytes<DataSet>(m_client.Proxy.SaveTour(m_connectionString, DLHelpers.GetBytesFromDataSet(saved)));

            Assert.Single(second.Tables["tbl_adresse"].Rows);
            Assert.Equal("Bonn", Scalar("SELECT ort FROM tbl_adresse WHERE id = @p0", annaId));
            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM tbl_adresse WHERE id = @p0", bertId)));
        }

        [Fact]
        public void AFailedSaveIsRolledBackAndReachesTheCallerAsAFault()
        {
            var ds = new DataSet("Ds_Address");
            DataTable table = AddressTable();
            ds.Tables.Add(table);
            AddAddress(table, "Rolf", "Rollback");
            // A table named tbl_missing joins the address row in the same DataSet. The test
            // expects the whole save to fail as a fault and leave no "Rollback" address behind.
            DataTable missing = ds.Tables.Add("tbl_missing");
            missing.Columns.Add("id", typeof(int));
            missing.Rows.Add(1);

            Assert.Throws<FaultException>(() => m_client.Proxy.SaveBill(m_connectionString, DLHelpers.GetBytesFromDataSet(ds)));

            Assert.Equal(0, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM tbl_adresse WHERE nachname = @p0", "Rollback")));
            // The service still answers after the failed save.
            Assert.True(m_client.Proxy.test());
        }

        [Fact]
        public void SaveVehicleGivesNewRowsTheCompanyAndTheLimitedAccountSaveWritesNewRowsOnly()
        {
            var ds = new DataSet("Ds_Vehicle");
            DataTable table = ds.Tables.Add("tbl_historie");
            DataColumn id = table.Columns.Add("id", typeof(int));
            id.AutoIncrement = true;
            id.AutoIncrementSeed = -1;
            id.AutoIncrementStep = -1;
            table.PrimaryKey = new[] { id };
            table.Columns.Add("tbl_person_id", typeof(int));
            table.Columns.Add("typ", typeof(int));
            table.Columns.Add("text", typeof(string));
            table.Columns.Add("linkId", typeof(int));
            table.Columns.Add("tbl_firma_id", typeof(int));
            // A null id lets the table assign -1, and tbl_firma_id is left null.
            table.Rows.Add(null, 1, 1, "vehicle", 0, null);

            // SaveVehicle fills in company 9 for the new row whose tbl_firma_id was null.
            DataSet saved = DLHelpers.GetDataSetFromBytes<DataSet>(m_client.Proxy.SaveVehicle(m_connectionString, DLHelpers.GetBytesFromDataSet(ds), 9));
            int rowId = (int)saved.Tables[0].Rows[0]["id"];
            Assert.Equal(9, Convert.ToInt32(Scalar("SELECT tbl_firma_id FROM tbl_historie WHERE id = @p0", rowId)));

            saved.Tables[0].Rows[0]["text"] = "changed";
            saved.Tables[0].Rows.Add(null, 1, 1, "movement", 0, 9);
            // With true, the changed existing row keeps its stored text "vehicle", and only the
            // new "movement" row is written, exactly once.
            m_client.Proxy.SaveAcquisitionAccount(m_connectionString, DLHelpers.GetBytesFromDataSet(saved), true);
            Assert.Equal("vehicle", Scalar("SELECT text FROM tbl_historie WHERE id = @p0", rowId));
            Assert.Equal(1, Convert.ToInt32(Scalar("SELECT COUNT(*) FROM tbl_historie WHERE text = @p0", "movement")));
        }

    }
}
