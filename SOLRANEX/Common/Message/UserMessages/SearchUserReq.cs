/*
 * Filters a user search by aggregator, bank, merchant, terminal node, name, email, phone, user
 * type and status. It adds flags for deleted users, online users and a status report.
 */
using System.Runtime.Serialization;
using Common.Message;

namespace Common.Message.UserMessages
{
    [DataContract]
    public class SearchUserReq : SearchRequestBase
    {
        [DataMember]
        public int? AggregatorId { get; set; }

        /// <summary>
        /// BankId and MerchantRefIdToGetTerminals are value types, so when unset they arrive as 0,
        /// not null.
        /// </summary>
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string FullName { get; set; }

        /// <summary>
        /// IsDeleted, IsOnline and UserStatusReport are plain bools, so each is false unless set.
        /// </summary>
        [DataMember]
        public bool IsDeleted { get; set; }

        [DataMember]
        public bool IsOnline { get; set; }

        [DataMember]
        public long? MerchantRefId { get; set; }

        [DataMember]
        public int MerchantRefIdToGetTerminals { get; set; }

        [DataMember]
        public string Phone { get; set; }

        [DataMember]
        public string RequestFromUserType { get; set; }

        [DataMember]
        public int? Status { get; set; }

        [DataMember]
        public int? TerminalNodeId { get; set; }

        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public bool UserStatusReport { get; set; }

        [DataMember]
        public string UserType { get; set; }
    }
}
