/*
 * Search filters for communication logs by client, date range, merchant, scheme, Tahweel MID and
 * terminal, added to what SearchRequestBase holds; every filter is a string or nullable, so an
 * unset one is null.
 */
using System;
using System.Runtime.Serialization;
using Common.Message;

namespace Common.Message.CommnuicationLogMessages
{
    [DataContract]
    public class CommunicationLogSearchPWMSReq : SearchRequestBase
    {
        [DataMember]
        public string ClientId { get; set; }

        [DataMember]
        public DateTime? DateFrom { get; set; }

        [DataMember]
        public DateTime? DateTo { get; set; }

        [DataMember]
        public string MerchantId { get; set; }

        [DataMember]
        public string Scheme { get; set; }

        [DataMember]
        public string TahweelMID { get; set; }

        [DataMember]
        public string TerminalId { get; set; }
    }
}
