/*
 * User is the data contract form of a client, with the fields marked for serialization. Client is
 * the in-process record with the same fields plus a callback and an EndpointAddress. In both, the
 * user and company ids start at -1 until they are assigned.
 */
using System;
using System.Runtime.Serialization;

namespace LicenseService
{
    [DataContract(Name = "User")]
    public class User
    {
        [DataMember]
        public string UniqueId;
        [DataMember]
        public string ClientId;
        [DataMember]
        public string Username;
        [DataMember]
        public int UserId = -1;
        [DataMember]
        public int CompanyId = -1;
        [DataMember]
        public bool Active;
        [DataMember]
        public bool Sleeping;
        [DataMember]
        public DateTime? LastUserLogin;
    }

    class Client
    {
        public string uniqueId;
        public string clientID;
        public string userName;
        public int userId = -1;
        public int companyId = -1;
        public bool active;
        public bool sleeping;
        public IMivoVanClientCallback callback = null;
        public System.ServiceModel.EndpointAddress address = null;
        public DateTime? lastUserLogin;
    }
}
