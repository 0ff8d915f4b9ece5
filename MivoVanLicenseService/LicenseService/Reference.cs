/*
 * Declares the WCF contracts a client uses to talk to the license service: the session-based
 * request contract, the lock-type enumeration passed to the lock operations, and the callback
 * contract the server calls on connected clients. Every operation except logout may be the first
 * call on a new proxy and so open the session. License queries, lock requests and Save calls then
 * share that session until logout closes it. While the session lives, the server can push one-way
 * notifications back through IMivoVanClientCallback. Three plain enumerations at the end carry no
 * serialization attributes.
 */
namespace LicenseService {
    /// <summary>
    /// Sessions are required, so every call from one client proxy runs in one server session, and
    /// the server can reach that client through the IMivoVanClientCallback channel. A binding
    /// without session support fails when the service opens.
    /// </summary>
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://MivoVanLicenseService", SessionMode=System.ServiceModel.SessionMode.Required, Name="MivoVanLicenseService", CallbackContract=typeof(IMivoVanClientCallback))]
    public interface ILicenseService {
        
        /// <summary>
        /// Each Save operation is request-reply, so the client blocks until the server answers or
        /// faults. The contract fixes only a connection string in, a byte array in and a byte array
        /// out. Client and server must agree on the byte layout of payload and reply themselves,
        /// since nothing here describes it.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        byte[] SaveStorageLocation(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute()]
        byte[] SaveStorageOrder(string connectionString, byte[] binary);
        
        /// <summary>
        /// The bool travels as a third body element next to the payload. A server built from a
        /// contract without it would not read it.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        byte[] SaveAcquisitionAccount(string connectionString, byte[] binary, bool saveOnlyAdditionsAndSubstractions);
        
        [System.ServiceModel.OperationContractAttribute()]
        byte[] SaveVehicle(string connectionString, byte[] binary, int companyId);
        
        /// <summary>
        /// WCF uses parameter names as element names in the message body. This parameter must
        /// therefore keep the name storbinaryageOrder on both sides, or the server receives null
        /// for it.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        byte[] SaveToDoDefinition(string connectionString, byte[] storbinaryageOrder);
        
        [System.ServiceModel.OperationContractAttribute()]
        byte[] SaveProject(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute()]
        byte[] SavePacket(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute()]
        byte[] SaveActivity(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute()]
        byte[] SaveChecklist(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute()]
        byte[] SaveDunninRun(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute()]
        byte[] SaveLateInterest(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute()]
        byte[] SaveTeam(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute()]
        byte[] SaveCustomerDamage(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute()]
        byte[] SavePersonDamage(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute()]
        byte[] SaveVehicleDamage(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute()]
        byte[] SaveEmployeeAccount(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute()]
        byte[] SaveCommission(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute()]
        byte[] SaveCashBox(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute()]
        byte[] SavePrePlanning(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute()]
        byte[] SavePurchase(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute()]
        byte[] SaveBill(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute()]
        byte[] SaveTour(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute()]
        byte[] SaveOffer(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute()]
        byte[] SaveUGL(string connectionString, byte[] binary);
        
        /// <summary>
        /// The explicit settings here equal WCF's defaults: the call may start the session, does
        /// not end it, and waits for a reply.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=false)]
        int getNewLicense();
        
        /// <summary>
        /// One-way: the call returns once the message is handed to the channel. The client learns
        /// nothing about success, and exceptions the server throws while handling it are not
        /// returned as faults.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=true)]
        void updateLicenseKey();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=false)]
        bool isLicenseKeyValid();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=false)]
        int getMaxClients();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=false)]
        int getMaxCompanies();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=false)]
        int getFeaturePacketNumber();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=false)]
        bool getStorageModulAvailable();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=false)]
        bool getAcquisitionBotAvailable();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=false)]
        string getFeatureString();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=false)]
        int getMaxBingMapsCalls();
        
        /// <summary>
        /// Request-reply like the other getters, so each value costs one round trip within the
        /// session.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=false)]
        int getRemainingDays();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=false)]
        bool validateKey(string key);
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=false)]
        int getCurrentClientCount();
        
        /// <summary>
        /// Like the other update operations, this is one-way and takes no arguments, so the client
        /// cannot pass a new value or confirm that anything changed.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=true)]
        void updateConnectionString();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=true)]
        void updateUMAddress();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=true)]
        void updateLicenseCenterAddress();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=true)]
        void updateTortevexWebAddress();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=true)]
        void updateUpdateUrl();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=true)]
        void updateIsTerminalserverMode();
        
        /// <summary>
        /// The nullable return lets the server send no date at all, and callers must handle null
        /// before using the value.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=false)]
        System.Nullable<System.DateTime> getExpirationDate();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=false)]
        string getUser();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=false)]
        string getConnectionString();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=false)]
        string getUMAddress();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=false)]
        string getUMDnsIdentity();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=false)]
        string getUpdateUrl();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=false)]
        bool getIsTerminalserverMode();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=false)]
        int getFreeBings();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=false)]
        int getBingsCurrentMonth();
        
        /// <summary>
        /// One-way with four arguments, so a slow server never delays the caller. A failure on the
        /// server side is invisible to the client.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=true)]
        void binged(int entryType, int userId, string userShort, string clientID);
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=true)]
        void broadcastMessage(string message);
        
        /// <summary>
        /// Entering sleep mode is one-way, while setAwakeMode waits for a reply. Only the wake-up
        /// call tells the caller its outcome.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=true)]
        void setSleepMode(string ClientId);
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=false)]
        bool setAwakeMode(string ClientID);
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=false)]
        string getTortevexWebAddress();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false, IsOneWay=false)]
        string getTortevexWebDnsIdentity();
        
        /// <summary>
        /// Attribute defaults apply: the call can open the session and expects a reply.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        string getLicenseKey();
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false)]
        bool login(string ClientID);
        
        /// <summary>
        /// WCF carries out parameters in the reply message, so all three outputs arrive together
        /// with the bool result once the call returns. clientVersion is sent as a serialized
        /// System.Version.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false)]
        bool tryLogin(string ClientID, System.Version clientVersion, out bool clientIncompatible, out string recommendedClientDownload, out bool maxClientReached);
        
        /// <summary>
        /// Extends tryLogin with feature data in more out parameters. The parameter name
        /// acquisitionBotAvailabel is part of the wire format and must match on both sides. The
        /// List&lt;int&gt; is serialized as a plain collection of ints.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false)]
        bool tryLogin2(string ClientID, System.Version clientVersion, out bool clientIncompatible, out string recommendedClientDownload, out bool maxClientReached, out int featurePacketNumber, out string featurePacketName, out int maxCompanies, out bool storageModulAvailable, out bool acquisitionBotAvailabel, out System.Collections.Generic.List<int> features);
        
        [System.ServiceModel.OperationContractAttribute(IsInitiating=true, IsTerminating=false)]
        bool test();
        
        /// <summary>
        /// Because IsInitiating is false, WCF rejects logout as the first call on a fresh proxy.
        /// Because IsTerminating is true, the session closes after the reply, and later calls on
        /// the same proxy fail. A new proxy is needed to log in again.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(IsInitiating=false, IsTerminating=true)]
        bool logout(string ClientID);
        
        /// <summary>
        /// Request-reply, so a missing or failed reply reaches the client as an exception or
        /// timeout rather than passing silently.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        bool heartBeat(string ClientID);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool UserLogin(string ClientID, int userId, int companyIdd, string username, out bool alreadyLoggedIn);
        
        /// <summary>
        /// Same as UserLogin plus one out string, sent back in the same reply as alreadyLoggedIn.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        bool UserLogin2(string ClientID, int userId, int companyIdd, string username, out bool alreadyLoggedIn, out string alreadyLoggedInClientId);
        
        [System.ServiceModel.OperationContractAttribute()]
        void UserLogout(string ClientID);
        
        /// <summary>
        /// IsOneWay=false is spelled out, but it is the default. The caller waits for the
        /// LockResult.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(IsOneWay=false)]
        LockResult getLock(string ClientId, string userName, LockTypeEnum lockType, string objectId);
        
        [System.ServiceModel.OperationContractAttribute()]
        bool releaseLock(string ClientId, LockTypeEnum lockType, string objectId);
        
        /// <summary>
        /// Takes only a lock id and no ClientId, unlike releaseLock, so the caller needs no
        /// knowledge of the lock's owner or type.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        bool releaseLockByLockId(string lockId);
        
        /// <summary>
        /// Void but not one-way: the client still waits for the server to finish before continuing.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        void releaseAllClientLocks(string ClientId);
        
        /// <summary>
        /// The returned list is serialized as a collection of Lock data contracts, so the client
        /// gets a copy and not live server state.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<Lock> getActiveLocks();
        
        /// <summary>
        /// Request-reply with a client id and company id. The callback NotifyMivoVanCalendarUpdate
        /// carries a company id and a change time in the other direction.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        void calendarUpdated(string ClientId, int companyId);
        
        [System.ServiceModel.OperationContractAttribute()]
        void dispoFoldersUpdated(string ClientId, int companyId);
        
        [System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<User> GetLoggedInUsers();
        
        /// <summary>
        /// The bool reply is the only way the caller learns whether the server acted.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute()]
        bool ForceKickClient(string ClientId);
    }

    /// <summary>
    /// The data contract name LockType, not the CLR name, is what the serializer matches across the
    /// wire. Because every member has EnumMember, members travel by name and not by number.
    /// Renaming a member breaks interoperation, while renumbering does not. A member unknown to the
    /// receiver fails deserialization, so a new member has to be added on both sides.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name="LockType")]
    public enum LockTypeEnum {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        TOUR = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ORDER_SCHEDULED = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        INTERNAL_ORDER_SCHEDULED = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OFFER = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        COMPANY = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PERSON = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CUSTOMER = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CONTRACTOR = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        VEHICLE = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MATERIAL = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SERVICE = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UGL_ITEM = 11,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        VR_CONFIG = 12,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BILL = 13,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CUSTOMER_DAMAGE = 14,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PERSON_DAMAGE = 15,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        VEHICLE_DAMAGE = 16,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PERSON_PRESENCE = 17,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CASHBOX = 18,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DUNNING_RUN = 19,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AQUISITION_ACCOUNT = 20,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PROJECT = 21,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        STORAGE = 22,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        STORAGE_LOCATION = 23,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        STORAGE_BILLING = 24,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        STORAGE_CUSTOMER = 25,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        EMPLOYEE_ACCOUNT = 26,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DISPO_DAY_NOTE = 27,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PURCHASE = 28,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        VEHICLE_CATEGORY = 29,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PERSON_CATEGORY = 30,
    }

    /// <summary>
    /// Named in the service's CallbackContract, which is enough for WCF to treat it as a contract
    /// without its own ServiceContract attribute.
    /// </summary>
    public interface IMivoVanClientCallback {
        
        /// <summary>
        /// All callbacks are one-way, so the server can send them from inside a service operation
        /// without waiting for, or blocking on, a reply from the client.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true)]
        void NotifyUserLoggedIn(string userName);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true)]
        void NotifyUserLoggedOut(string userName);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true)]
        void NotifyUserWroteMessage(string userName, string message);
        
        /// <summary>
        /// Sends both the company id and the time of change, so a client can tell which company's
        /// data changed and when, without another call.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true)]
        void NotifyMivoVanCalendarUpdate(int companyId, System.DateTime timeOfChange);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true)]
        void NotifyMivoVanDispoFolderUpdate(int companyId, System.DateTime timeOfChange);
        
        /// <summary>
        /// Takes no arguments and returns nothing. The server gets no confirmation that the client
        /// actually shut down.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true)]
        void ForceShutdown();
    }

    /// <summary>
    /// Plain enumeration with no DataContract attribute. Values run 0 to 3, so they fit in two
    /// bits, and a raw number outside that range has no named member.
    /// </summary>
    public enum _LeapIndicator {
        NoWarning = 0,
        LastMinute61 = 1,
        LastMinute59 = 2,
        Alarm = 3,
    }

    /// <summary>
    /// Values are consecutive from 0 to 5. A cast from an integer maps directly to a member, and
    /// Unknown is simply the highest value.
    /// </summary>
    public enum _Mode {
        SymmetricActive = 0,
        SymmetricPassive = 1,
        Client = 2,
        Server = 3,
        Broadcast = 4,
        Unknown = 5,
    }

    /// <summary>
    /// Consecutive values 0 to 3 with no serialization attributes. A value above 3 cast to this
    /// type has no name.
    /// </summary>
    public enum _Stratum {
        Unspecified = 0,
        PrimaryReference = 1,
        SecondaryReference = 2,
        Reserved = 3,
    }
}
