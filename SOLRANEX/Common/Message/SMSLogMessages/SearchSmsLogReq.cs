/*
 * Search request over the SMS log by mobile number, content, gateway, status, date range and bank.
 * Gateway and status are strings here, not codes, and every filter may be left unset.
 */
using System;
using System.Runtime.Serialization;

namespace Common.Message.SMSLogMessages
{
    [DataContract]
    public class SearchSmsLogReq : SearchRequestBase
    {
        [DataMember]
        public string MobileNumber { get; set; }

        [DataMember]
        public string SmsContent { get; set; }

        [DataMember]
        public string Gateway { get; set; }

        [DataMember]
        public string Status { get; set; }

        [DataMember]
        public DateTime? DateFrom { get; set; }

        [DataMember]
        public DateTime? DateTo { get; set; }

        [DataMember]
        public long? BankId { get; set; }
    }
}
