/*
 * Search filters for exception logs by a nullable date range and ticket number, plus a
 * non-nullable TotalCountParam that reads 0 when unset.
 */
using System;
using System.Runtime.Serialization;

namespace Common.Message.CommnuicationLogMessages
{
    [DataContract]
    public class SearchExceptionLogReq : SearchRequestBase
    {
        [DataMember]
        public DateTime? DateFrom { get; set; }

        [DataMember]
        public DateTime? DateTo { get; set; }

        [DataMember]
        public long? TicketNo { get; set; }

        [DataMember]
        public int TotalCountParam { get; set; }
    }
}
