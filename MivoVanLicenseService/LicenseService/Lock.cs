using System;
using System.Runtime.Serialization;

namespace LicenseService
{
   /// <summary>
   /// Lock data structure.
   /// Used for "locking" a given object on a given client.
   /// </summary>
   [DataContract(Name="Lock")]
   public class Lock 
   {
      #region Data
      
      [DataMember]
      public string lockId;

      [DataMember]
      public string clientID;

      [DataMember]
      public LockTypeEnum lockType;

      [DataMember]
      public string objectId;

      [DataMember]
      public string userName = string.Empty;

      [DataMember]
      public int companyId = -1;

      /// <summary>
      /// Both timestamps default to local time at construction.
      /// </summary>
      [DataMember]
      public DateTime firstAcquired = DateTime.Now;

      [DataMember]
      public DateTime lastAcquired = DateTime.Now;

      #endregion

      #region Constructors

      public Lock()
      {
          // Each new Lock gets a fresh GUID. GetCopy overwrites it with the source's id.
          lockId = Guid.NewGuid().ToString();
      }

      #endregion

      #region Methods

      /// <summary>
      /// The copy keeps lockId, so the copy and the original identify the same lock.
      /// </summary>
      public Lock GetCopy()
      {
          return new Lock(){
              clientID = this.clientID,
              firstAcquired = this.firstAcquired,
              lastAcquired = this.lastAcquired,
              lockType = this.lockType,
              objectId = this.objectId,
              userName = this.userName,
              companyId = this.companyId,
              lockId = this.lockId
          };
      }

      #endregion
   }

   /// <summary>
   /// Result for a lock request.
   /// </summary>
   [DataContract(Name="LockResult")]
   public class LockResult 
   {
      /// <summary>
      /// Lock successfully aquired?
      /// </summary>
      [DataMember]
      public bool lockAquired;

      /// <summary>
      /// ID of the affected lock.
      /// </summary>
      [DataMember]
      public string lockId;

      /// <summary>
      /// Lock was already aquired by this Client?
      /// </summary>
      [DataMember]
      public bool lockWasAlreadyAquired;
              
      [DataMember]
      public string userName = string.Empty;
   }
}
