/*
 * Carries a new user's profile fields, scope ids, notification method, expiry date, approval
 * module access and initial password for registration. The scope ids are bank, terminal node,
 * branch and merchant. They are nullable, so a user can be tied to only some of them.
 */
using Framework.Definitions.Transform;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.UserMessages
{
    /// <summary>
    /// Registers a new portal user (run through the approval pipeline when the bank requires it).
    /// </summary>
    [DataContract]
    public class RegisterUserReq : TransformRequestBase
    {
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

        /// <summary>
        /// ExpirationDate is nullable, so a user may be registered with no expiry date.
        /// </summary>
        [DataMember]
        public DateTime? ExpirationDate { get; set; }

        [DataMember]
        public List<int> ApprovalModuleAccessList { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public int? MerchantRefId { get; set; }

        /// <summary>
        /// IsDeleted and CreatedUserID come in with the request, so the caller supplies both the
        /// deleted flag and the id of the creating user.
        /// </summary>
        [DataMember]
        public bool IsDeleted { get; set; }

        [DataMember]
        public int? CreatedUserID { get; set; }
    }
}
