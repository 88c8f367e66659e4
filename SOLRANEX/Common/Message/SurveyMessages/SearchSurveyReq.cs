/*
 * Survey search request. The date bounds are nullable. TicketNo and TotalCountParam are plain
 * values that stay 0 when not set.
 */
using System;
using System.Runtime.Serialization;
using Common.Message;

namespace Common.Message.SurveyMessages
{
    [DataContract]
    public class SearchSurveyReq : SearchRequestBase
    {
        [DataMember]
        public DateTime? DateFrom { get; set; }

        [DataMember]
        public DateTime? DateTo { get; set; }

        [DataMember]
        public long TicketNo { get; set; }

        [DataMember]
        public int TotalCountParam { get; set; }
    }
}
