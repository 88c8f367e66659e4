/*
 * Carries the full editable profile of an existing user, named by UserId. It has the same scope
 * ids, notification method, expiry date and module access list as registration, but no password.
 */
using Framework.Definitions.Transform;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.UserMessages
{
    /// <summary>
    /// Updates a portal user's profile and approval module access.
    /// </summary>
    [DataContract]
    public class UpdateUserReq : TransformRequestBase
    {
        /// <summary>
        /// UserId names the user being changed. Unlike the registration request, this one has no
        /// MerchantRefId, password, deleted flag or creating user id.
        /// </summary>
        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string FullName { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string Phone { get; set; }

        [DataMember]
        public string UserRole { get; set; }

        [DataMember]
        public long? BankId { get; set; }

        [DataMember]
        public int? TerminalNodeId { get; set; }

        [DataMember]
        public long? MerchantBranchId { get; set; }

        [DataMember]
        public int? NotificationMethod { get; set; }

        [DataMember]
        public DateTime? ExpirationDate { get; set; }

        [DataMember]
        public List<int> ApprovalModuleAccessList { get; set; }
    }
}
