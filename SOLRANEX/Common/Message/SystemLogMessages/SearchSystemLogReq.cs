/*
 * System log search request with a nullable time window and nullable event type and subtype codes,
 * each of which is left null when not given.
 */
using System;
using System.Runtime.Serialization;

namespace Common.Message.SystemLogMessages
{
    [DataContract]
    public class SearchSystemLogReq : SearchRequestBase
    {
        [DataMember]
        public DateTime? DateTimeFrom { get; set; }

        [DataMember]
        public DateTime? DateTimeTo { get; set; }

        [DataMember]
        public int? EventType { get; set; }

        [DataMember]
        public int? EventSubType { get; set; }
    }
}
