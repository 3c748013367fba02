using System;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Auth
{
    /// <summary>
    /// Only the members marked ProtoMember are sent. The Old* fields stay local to the object that
    /// sets them.
    /// </summary>
    [ProtoContract]
    public class AuthSessionResponseModel
    {
        /// <summary>
        /// The AccountModel.AccountSession SessionGuid
        /// </summary>
        [ProtoMember(1)]
        public System.Guid SessionGuid { get; set; }
        
        /// <summary>
        /// Assigned by server when account registers and is assigned a new random account guid
        /// Client then needs to store this guid in Auth.Config and login new creds
        /// </summary>
        [NonSerialized]
        public Guid? OldSessionGuid;
        
        /// <summary>
        /// The user's AccountGuid
        /// </summary>
        [ProtoMember(2)]
        public Guid AccountGuid { get; set; }


        /// <summary>
        /// The user's DeviceGuid
        /// May have be assigned by server on response if current is emppty
        /// </summary>
        [ProtoMember(3)]
        public Guid DeviceGuid { get; set; }


        /// <summary>
        /// Assigned by server when account registers and is assigned a new random device guid
        /// Client then needs to store this guid in Auth.Config
        /// </summary>
        [NonSerialized]
        public Guid? OldDeviceGuid;


        /// <summary>
        /// Whether the player has registered their device
        /// </summary>
        [ProtoMember(4)]
        public bool IsRegistered { get; set; }
        /// <summary>
        /// Player's DisplayName
        /// </summary>
        [ProtoMember(5)]
        public string DisplayName { get; set; }
        /// <summary>
        /// The user's account ID for the local database.
        /// </summary>
        [ProtoMember(6)]
        public int AccountID { get; set; }
        /// <summary>
        /// The user's login email for the local database.
        /// </summary>
        [ProtoMember(7)]
        public string AccountEmail { get; set; }
        /// <summary>
        /// Indicates if the account uses a temporary password.
        /// </summary>
        [ProtoMember(8)]
        public bool IsTempPassword { get; set; }

        /// <summary>
        /// Tags 9 and 11 carry version numbers alongside tag 10. Their numbers must stay fixed like
        /// every other tag.
        /// </summary>
        [ProtoMember(9)]
        public int GameStructureVersion { get; set; }
        /// <summary>
        /// Store the version of build the account was in the DB
        /// Maybe required if different builds are not compatible
        /// </summary>
        [ProtoMember(10)]
        public int GameBuildVersion { get; set; }
        [ProtoMember(11)]
        public int GameServerVersion { get; set; }
        /// <summary>
        /// The user account role/privilegges on the server
        /// </summary>
        [ProtoMember(12)]
        public string Role { get; set; }


        /// <summary>
        /// DeviceGuid starts empty, so the server can tell whether it still has to assign one.
        /// </summary>
        public AuthSessionResponseModel()
        {
            DeviceGuid = Guid.Empty;
        }
    }
}
