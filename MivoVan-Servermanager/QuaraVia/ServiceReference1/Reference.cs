namespace QuaraVia.ServiceReference1 {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://MivoVanLicenseService", ConfigurationName="ServiceReference1.MivoVanLicenseService", CallbackContract=typeof(MivoVanLicenseServiceCallback), 
        SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface MivoVanLicenseService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/SaveStorageLocation", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/SaveStorageLocationResponse")]
        byte[] SaveStorageLocation(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/SaveStorageOrder", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/SaveStorageOrderResponse")]
        byte[] SaveStorageOrder(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/SaveAcquisitionAccount", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/SaveAcquisitionAccountResponse")]
        byte[] SaveAcquisitionAccount(string connectionString, byte[] binary, bool saveOnlyAdditionsAndSubstractions);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/SaveVehicle", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/SaveVehicleResponse")]
        byte[] SaveVehicle(string connectionString, byte[] binary, int companyId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/SaveToDoDefinition", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/SaveToDoDefinitionResponse")]
        byte[] SaveToDoDefinition(string connectionString, byte[] storbinaryageOrder);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/SaveProject", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/SaveProjectResponse")]
        byte[] SaveProject(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/SavePacket", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/SavePacketResponse")]
        byte[] SavePacket(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/SaveActivity", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/SaveActivityResponse")]
        byte[] SaveActivity(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/SaveChecklist", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/SaveChecklistResponse")]
        byte[] SaveChecklist(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/SaveDunninRun", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/SaveDunninRunResponse")]
        byte[] SaveDunninRun(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/SaveLateInterest", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/SaveLateInterestResponse")]
        byte[] SaveLateInterest(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/SaveTeam", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/SaveTeamResponse")]
        byte[] SaveTeam(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/SaveCustomerDamage", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/SaveCustomerDamageResponse")]
        byte[] SaveCustomerDamage(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/SavePersonDamage", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/SavePersonDamageResponse")]
        byte[] SavePersonDamage(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/SaveVehicleDamage", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/SaveVehicleDamageResponse")]
        byte[] SaveVehicleDamage(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/SaveEmployeeAccount", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/SaveEmployeeAccountResponse")]
        byte[] SaveEmployeeAccount(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/SaveCommission", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/SaveCommissionResponse")]
        byte[] SaveCommission(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/SaveCashBox", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/SaveCashBoxResponse")]
        byte[] SaveCashBox(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/SavePrePlanning", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/SavePrePlanningResponse")]
        byte[] SavePrePlanning(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/SavePurchase", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/SavePurchaseResponse")]
        byte[] SavePurchase(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/SaveBill", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/SaveBillResponse")]
        byte[] SaveBill(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/SaveTour", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/SaveTourResponse")]
        byte[] SaveTour(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/SaveOffer", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/SaveOfferResponse")]
        byte[] SaveOffer(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/SaveUGL", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/SaveUGLResponse")]
        byte[] SaveUGL(string connectionString, byte[] binary);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/getNewLicense", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/getNewLicenseResponse")]
        int getNewLicense();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://MivoVanLicenseService/MivoVanLicenseService/updateLicenseKey")]
        void updateLicenseKey();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/isLicenseKeyValid", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/isLicenseKeyValidResponse")]
        bool isLicenseKeyValid();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/getMaxClients", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/getMaxClientsResponse")]
        int getMaxClients();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/getMaxCompanies", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/getMaxCompaniesResponse")]
        int getMaxCompanies();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/getFeaturePacketNumber", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/getFeaturePacketNumberResponse")]
        int getFeaturePacketNumber();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/getStorageModulAvailable", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/getStorageModulAvailableResponse")]
        bool getStorageModulAvailable();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/getAcquisitionBotAvailable", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/getAcquisitionBotAvailableResponse")]
        bool getAcquisitionBotAvailable();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/getFeatureString", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/getFeatureStringResponse")]
        string getFeatureString();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/getMaxBingMapsCalls", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/getMaxBingMapsCallsResponse")]
        int getMaxBingMapsCalls();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/getRemainingDays", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/getRemainingDaysResponse")]
        int getRemainingDays();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/validateKey", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/validateKeyResponse")]
        bool validateKey(string key);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/getCurrentClientCount", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/getCurrentClientCountResponse")]
        int getCurrentClientCount();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://MivoVanLicenseService/MivoVanLicenseService/updateConnectionString")]
        void updateConnectionString();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://MivoVanLicenseService/MivoVanLicenseService/updateUMAddress")]
        void updateUMAddress();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://MivoVanLicenseService/MivoVanLicenseService/updateLicenseCenterAddress")]
        void updateLicenseCenterAddress();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://MivoVanLicenseService/MivoVanLicenseService/updateTortevexWebAddress")]
        void updateTortevexWebAddress();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://MivoVanLicenseService/MivoVanLicenseService/updateUpdateUrl")]
        void updateUpdateUrl();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://MivoVanLicenseService/MivoVanLicenseService/updateIsTerminalserverMode")]
        void updateIsTerminalserverMode();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/getExpirationDate", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/getExpirationDateResponse")]
        System.Nullable<System.DateTime> getExpirationDate();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/getUser", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/getUserResponse")]
        string getUser();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/getConnectionString", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/getConnectionStringResponse")]
        string getConnectionString();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/getUMAddress", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/getUMAddressResponse")]
        string getUMAddress();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/getUMDnsIdentity", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/getUMDnsIdentityResponse")]
        string getUMDnsIdentity();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/getUpdateUrl", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/getUpdateUrlResponse")]
        string getUpdateUrl();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/getIsTerminalserverMode", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/getIsTerminalserverModeResponse")]
        bool getIsTerminalserverMode();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/getFreeBings", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/getFreeBingsResponse")]
        int getFreeBings();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/getBingsCurrentMonth", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/getBingsCurrentMonthResponse")]
        int getBingsCurrentMonth();
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://MivoVanLicenseService/MivoVanLicenseService/binged")]
        void binged(int entryType, int userId, string userShort, string clientID);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://MivoVanLicenseService/MivoVanLicenseService/broadcastMessage")]
        void broadcastMessage(string message);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://MivoVanLicenseService/MivoVanLicenseService/setSleepMode")]
        void setSleepMode(string ClientId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/setAwakeMode", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/setAwakeModeResponse")]
        bool setAwakeMode(string ClientID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/getTortevexWebAddress", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/getTortevexWebAddressResponse")]
        string getTortevexWebAddress();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/getTortevexWebDnsIdentity", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/getTortevexWebDnsIdentityResponse")]
        string getTortevexWebDnsIdentity();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/getLicenseKey", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/getLicenseKeyResponse")]
        string getLicenseKey();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/login", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/loginResponse")]
        bool login(string ClientID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/tryLogin", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/tryLoginResponse")]
        bool tryLogin(out bool clientIncompatible, out string recommendedClientDownload, out bool maxClientReached, string ClientID, System.Version clientVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/tryLogin2", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/tryLogin2Response")]
        bool tryLogin2(out bool clientIncompatible, out string recommendedClientDownload, out bool maxClientReached, out int featurePacketNumber, out string featurePacketName, out int maxCompanies, out bool storageModulAvailable, out bool acquisitionBotAvailabel, out int[] features, string ClientID, System.Version clientVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/test", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/testResponse")]
        bool test();
        
        [System.ServiceModel.OperationContractAttribute(IsTerminating=true, IsInitiating=false, Action="http://MivoVanLicenseService/MivoVanLicenseService/logout", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/logoutResponse")]
        bool logout(string ClientID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/heartBeat", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/heartBeatResponse")]
        bool heartBeat(string ClientID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/UserLogin", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/UserLoginResponse")]
        bool UserLogin(out bool alreadyLoggedIn, string ClientID, int userId, int companyIdd, string username);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/UserLogin2", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/UserLogin2Response")]
        bool UserLogin2(out bool alreadyLoggedIn, out string alreadyLoggedInClientId, string ClientID, int userId, int companyIdd, string username);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/UserLogout", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/UserLogoutResponse")]
        void UserLogout(string ClientID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/getLock", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/getLockResponse")]
        LockResult getLock(string ClientId, string userName, LockType lockType, string objectId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/releaseLock", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/releaseLockResponse")]
        bool releaseLock(string ClientId, LockType lockType, string objectId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/releaseLockByLockId", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/releaseLockByLockIdResponse")]
        bool releaseLockByLockId(string lockId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/releaseAllClientLocks", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/releaseAllClientLocksResponse")]
        void releaseAllClientLocks(string ClientId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/getActiveLocks", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/getActiveLocksResponse")]
        Lock[] getActiveLocks();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/calendarUpdated", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/calendarUpdatedResponse")]
        void calendarUpdated(string ClientId, int companyId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/dispoFoldersUpdated", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/dispoFoldersUpdatedResponse")]
        void dispoFoldersUpdated(string ClientId, int companyId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/GetLoggedInUsers", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/GetLoggedInUsersResponse")]
        User[] GetLoggedInUsers();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://MivoVanLicenseService/MivoVanLicenseService/ForceKickClient", ReplyAction="http://MivoVanLicenseService/MivoVanLicenseService/ForceKickClientResponse")]
        bool ForceKickClient(string ClientId);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface MivoVanLicenseServiceCallback {
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://MivoVanLicenseService/MivoVanLicenseService/NotifyUserLoggedIn")]
        void NotifyUserLoggedIn(string userName);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://MivoVanLicenseService/MivoVanLicenseService/NotifyUserLoggedOut")]
        void NotifyUserLoggedOut(string userName);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://MivoVanLicenseService/MivoVanLicenseService/NotifyUserWroteMessage")]
        void NotifyUserWroteMessage(string userName, string message);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://MivoVanLicenseService/MivoVanLicenseService/NotifyMivoVanCalendarUpdate")]
        void NotifyMivoVanCalendarUpdate(int companyId, System.DateTime timeOfChange);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://MivoVanLicenseService/MivoVanLicenseService/NotifyMivoVanDispoFolderUpdate")]
        void NotifyMivoVanDispoFolderUpdate(int companyId, System.DateTime timeOfChange);
        
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://MivoVanLicenseService/MivoVanLicenseService/ForceShutdown")]
        void ForceShutdown();
    }
}
