/*
 * Defines the wire types and the duplex client that the server manager's dialogs use to reach the
 * licence service. A dialog builds a client around a NoCallback instance context, opens it, calls
 * operations through the channel and then calls Close, which here aborts the session. Lock and
 * user arrays come back as the data classes below, and the list forms turn them into string rows.
 * The update operations take no arguments; the values they refer to travel through the registry,
 * not through these calls.
 */
namespace QuaraVia.ServiceReference1 {
    using System.Runtime.Serialization;
    
    // Client side of the licence service's contract (Reference.cs). The data contracts carry the
    // wire names and the namespace of the service's LicenseService.Lock, LockResult, LockTypeEnum
    // and User, so that locks and users cross the wire.
    
    [System.Runtime.Serialization.DataContractAttribute(Name="Lock", Namespace="http://schemas.datacontract.org/2004/07/LicenseService")]
    public partial class Lock {
        
        /// <summary>
        /// Carried on the wire but not shown by ActiveLocks' columns.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string lockId;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string clientID;
        
        /// <summary>
        /// Deserialized by member name, so a name that LockType lacks makes the whole reply fail to
        /// deserialize.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public LockType lockType;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string objectId;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string userName;
        
        /// <summary>
        /// Shown as a plain number in the "Mandant" column.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int companyId;
        
        /// <summary>
        /// Shown with ToString("g") as received; no time-zone conversion is done on this side.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime firstAcquired;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime lastAcquired;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="LockResult", Namespace="http://schemas.datacontract.org/2004/07/LicenseService")]
    public partial class LockResult {
        
        /// <summary>
        /// The spellings lockAquired and lockWasAlreadyAquired must stay, because DataMember
        /// without a Name uses the field name as the wire name.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool lockAquired;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string lockId;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool lockWasAlreadyAquired;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string userName;
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="User", Namespace="http://schemas.datacontract.org/2004/07/LicenseService")]
    public partial class User {
        
        /// <summary>
        /// Carried on the wire but not shown by UserList.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string UniqueId;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ClientId;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Username;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int UserId;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CompanyId;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Active;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Sleeping;
        
        /// <summary>
        /// Nullable, so a reply without a login time still deserializes; UserList shows it as an
        /// empty cell.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> LastUserLogin;
    }
    
    /// <summary>
    /// Values cross the wire by member name: every member of the service's LockTypeEnum is here.
    /// </summary>
    [System.Runtime.Serialization.DataContractAttribute(Name="LockType", Namespace="http://schemas.datacontract.org/2004/07/LicenseService")]
    public enum LockType : int {
        /// <summary>
        /// EnumMember without a Value sends the member name, so renaming a member changes what goes
        /// over the wire; the numbers only matter inside this client.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()] TOUR = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()] ORDER_SCHEDULED = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()] INTERNAL_ORDER_SCHEDULED = 2,
        [System.Runtime.Serialization.EnumMemberAttribute()] OFFER = 3,
        [System.Runtime.Serialization.EnumMemberAttribute()] COMPANY = 4,
        [System.Runtime.Serialization.EnumMemberAttribute()] PERSON = 5,
        [System.Runtime.Serialization.EnumMemberAttribute()] CUSTOMER = 6,
        [System.Runtime.Serialization.EnumMemberAttribute()] CONTRACTOR = 7,
        [System.Runtime.Serialization.EnumMemberAttribute()] VEHICLE = 8,
        [System.Runtime.Serialization.EnumMemberAttribute()] MATERIAL = 9,
        [System.Runtime.Serialization.EnumMemberAttribute()] SERVICE = 10,
        [System.Runtime.Serialization.EnumMemberAttribute()] UGL_ITEM = 11,
        [System.Runtime.Serialization.EnumMemberAttribute()] VR_CONFIG = 12,
        [System.Runtime.Serialization.EnumMemberAttribute()] BILL = 13,
        [System.Runtime.Serialization.EnumMemberAttribute()] CUSTOMER_DAMAGE = 14,
        [System.Runtime.Serialization.EnumMemberAttribute()] PERSON_DAMAGE = 15,
        [System.Runtime.Serialization.EnumMemberAttribute()] VEHICLE_DAMAGE = 16,
        [System.Runtime.Serialization.EnumMemberAttribute()] PERSON_PRESENCE = 17,
        [System.Runtime.Serialization.EnumMemberAttribute()] CASHBOX = 18,
        [System.Runtime.Serialization.EnumMemberAttribute()] DUNNING_RUN = 19,
        /// <summary>
        /// The spelling AQUISITION_ACCOUNT must stay, since the name itself is the wire value.
        /// </summary>
        [System.Runtime.Serialization.EnumMemberAttribute()] AQUISITION_ACCOUNT = 20,
        [System.Runtime.Serialization.EnumMemberAttribute()] PROJECT = 21,
        [System.Runtime.Serialization.EnumMemberAttribute()] STORAGE = 22,
        [System.Runtime.Serialization.EnumMemberAttribute()] STORAGE_LOCATION = 23,
        [System.Runtime.Serialization.EnumMemberAttribute()] STORAGE_BILLING = 24,
        [System.Runtime.Serialization.EnumMemberAttribute()] STORAGE_CUSTOMER = 25,
        [System.Runtime.Serialization.EnumMemberAttribute()] EMPLOYEE_ACCOUNT = 26,
        [System.Runtime.Serialization.EnumMemberAttribute()] DISPO_DAY_NOTE = 27,
        [System.Runtime.Serialization.EnumMemberAttribute()] PURCHASE = 28,
        [System.Runtime.Serialization.EnumMemberAttribute()] VEHICLE_CATEGORY = 29,
        [System.Runtime.Serialization.EnumMemberAttribute()] PERSON_CATEGORY = 30,
    }
    
    /// <summary>
    /// The client for the endpoint configured as ServiceReference1.MivoVanLicenseService. It offers
    /// only the operations the server manager calls.
    /// </summary>
    public partial class MivoVanLicenseServiceClient : System.ServiceModel.DuplexClientBase<MivoVanLicenseService> {
        
        /// <summary>
        /// With only an instance context, the endpoint and binding come from the application's
        /// configuration for this contract, and the context receives the service's callbacks.
        /// </summary>
        public MivoVanLicenseServiceClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }
        
        /// <summary>
        /// Mono's duplex channel never finishes Close: it waits for its receive loop until the close
        /// timeout and then throws. The proxies here live for a few calls, so Abort ends the session.
        /// </summary>
        public new void Close() { base.Abort(); }
        
        /// <summary>
        /// Each operation forwards straight to the channel with no handling of its own; faults and
        /// timeouts reach the caller as exceptions, which the dialogs here catch and show.
        /// </summary>
        public int getNewLicense() { return base.Channel.getNewLicense(); }
        public void updateLicenseKey() { base.Channel.updateLicenseKey(); }
        public bool isLicenseKeyValid() { return base.Channel.isLicenseKeyValid(); }
        public int getMaxClients() { return base.Channel.getMaxClients(); }
        public int getMaxCompanies() { return base.Channel.getMaxCompanies(); }
        public bool getStorageModulAvailable() { return base.Channel.getStorageModulAvailable(); }
        public bool getAcquisitionBotAvailable() { return base.Channel.getAcquisitionBotAvailable(); }
        public string getFeatureString() { return base.Channel.getFeatureString(); }
        public int getMaxBingMapsCalls() { return base.Channel.getMaxBingMapsCalls(); }
        public int getCurrentClientCount() { return base.Channel.getCurrentClientCount(); }
        /// <summary>
        /// These five take no arguments: the service re-reads the matching value that
        /// ServerSettingsForm has just written to the registry.
        /// </summary>
        public void updateConnectionString() { base.Channel.updateConnectionString(); }
        public void updateUMAddress() { base.Channel.updateUMAddress(); }
        public void updateLicenseCenterAddress() { base.Channel.updateLicenseCenterAddress(); }
        public void updateTortevexWebAddress() { base.Channel.updateTortevexWebAddress(); }
        public void updateUpdateUrl() { base.Channel.updateUpdateUrl(); }
        public System.Nullable<System.DateTime> getExpirationDate() { return base.Channel.getExpirationDate(); }
        public string getUser() { return base.Channel.getUser(); }
        public int getBingsCurrentMonth() { return base.Channel.getBingsCurrentMonth(); }
        public void broadcastMessage(string message) { base.Channel.broadcastMessage(message); }
        /// <summary>
        /// The list forms treat a null array from this call, and from GetLoggedInUsers, as an empty
        /// list.
        /// </summary>
        public Lock[] getActiveLocks() { return base.Channel.getActiveLocks(); }
        public User[] GetLoggedInUsers() { return base.Channel.GetLoggedInUsers(); }
    }
    
    /// <summary>
    /// Callback instance for the dialogs that talk to the service without the main form. The
    /// server manager has no use for the service's notices.
    /// </summary>
    public class NoCallback : MivoVanLicenseServiceCallback {
        /// <summary>
        /// Every callback has an empty body, so notices the service sends to these proxies arrive
        /// and are dropped.
        /// </summary>
        public void NotifyUserLoggedIn(string userName) { }
        public void NotifyUserLoggedOut(string userName) { }
        public void NotifyUserWroteMessage(string userName, string message) { }
        public void NotifyMivoVanCalendarUpdate(int companyId, System.DateTime timeOfChange) { }
        public void NotifyMivoVanDispoFolderUpdate(int companyId, System.DateTime timeOfChange) { }
        /// <summary>
        /// Does nothing here either, so the dialog's proxy ignores this notice like the others.
        /// </summary>
        public void ForceShutdown() { }
    }
}
