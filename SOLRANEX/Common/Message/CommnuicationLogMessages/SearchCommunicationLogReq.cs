/*
 * Search filters for communication logs, added to what SearchRequestBase holds; every filter is a
 * string or nullable, so an unset one reads null.
 */
using System;
using System.Runtime.Serialization;

namespace Common.Message.CommnuicationLogMessages
{
    [DataContract]
    public class SearchCommunicationLogReq : SearchRequestBase
    {
        [DataMember]
        public long? BankId { get; set; }

        [DataMember]
        public int? BatchId { get; set; }

        [DataMember]
        public int? MessageTypeId { get; set; }

        [DataMember]
        public int? MessageFormatId { get; set; }

        [DataMember]
        public DateTime? DateFrom { get; set; }

        [DataMember]
        public DateTime? DateTo { get; set; }

        [DataMember]
        public long? TicketNo { get; set; }

        [DataMember]
        public int? TxnTypeId { get; set; }

        [DataMember]
        public int? ResponseCodeId { get; set; }

        [DataMember]
        public string ServiceName { get; set; }

        [DataMember]
        public long? MerchantRefId { get; set; }

        [DataMember]
        public long? TerminalNodeId { get; set; }

        /// <summary>
        /// The only non-nullable member: TotalCountParam reads 0 when unset and, as a DataMember
        /// with default settings, is serialized even then.
        /// </summary>
        [DataMember]
        public int TotalCountParam { get; set; }
    }
}
