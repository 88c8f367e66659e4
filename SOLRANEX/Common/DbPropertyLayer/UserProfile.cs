/*
 * Defines the user data contract: identity, contact details, status and online state, and optional
 * links to a bank, terminal node, merchant and branch. Because of [DataContract], only
 * [DataMember] properties are serialized, and every property here carries one.
 */
using System;
using System.Runtime.Serialization;

namespace Common.DbPropertyLayer
{

    /// <summary>
    /// With [DataContract] present, a new property added without [DataMember] is silently left out
    /// of the serialized form.
    /// </summary>
    [DataContract]
    public class UserProfile
    {
        public UserProfile()
        {

        }

        [DataMember]
        public virtual int UserId { get; set; }

        [DataMember]
        public virtual string UserName { get; set; }

        [DataMember]
        public virtual string FullName { get; set; }

        [DataMember]
        public virtual string Email { get; set; }

        [DataMember]
        public virtual string Phone { get; set; }

        [DataMember]
        public virtual DateTime? LastActivityDate { get; set; }

        [DataMember]
        public virtual bool? IsOnline { get; set; }

        [DataMember]
        public virtual bool IsDeleted { get; set; }

        [DataMember]
        public virtual long? BankId { get; set; }

        [DataMember]
        public virtual int? TerminalNodeId { get; set; }

        [DataMember]
        public virtual int Status { get; set; }

        /// <summary>
        /// The properties from here down are not virtual, so a derived class cannot override them.
        /// </summary>
        [DataMember]
        public string UserType { get; set; }

        [DataMember]
        public long? MerchantBranchId { get; set; }

        [DataMember]
        public string UserTypeDescription { get; set; }

        [DataMember]
        public int? MerchantRefId { get; set; }

        [DataMember]
        public int? NotificationMethod { get; set; }

        [DataMember]
        public bool? ForceChangePassword { get; set; }

        [DataMember]
        public DateTime? ExpirationDate { get; set; }

        [DataMember]
        public string FBToken { get; set; }

        [DataMember]
        public string CurrentSessionId { get; set; }

        [DataMember]
        public string Lang { get; set; }

        [DataMember]
        public int? CreatedByUserId { get; set; }


    }

}
