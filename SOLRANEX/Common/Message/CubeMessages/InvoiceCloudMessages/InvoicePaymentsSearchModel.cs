/*
 * Plain data contract for one row of InvoicePaymentsSearchRes.Transactions; all members are
 * strings, so the date and amount keep whatever format the sender wrote.
 */
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// An invoice payment as the POS lists it.
    /// </summary>
    [DataContract]
    public class InvoicePaymentsSearchModel
    {
        /// <summary>
        /// Being text, PaidDate sorts and compares as a string, not as a date, unless the reader
        /// parses it first.
        /// </summary>
        [DataMember]
        public string PaidDate { get; set; }

        [DataMember]
        public string Amount { get; set; }

        [DataMember]
        public string SysRefNum { get; set; }

        [DataMember]
        public string NetRefNum { get; set; }

        [DataMember]
        public string PaymentMethod { get; set; }

        [DataMember]
        public string Currency { get; set; }

        [DataMember]
        public string InvoiceNo { get; set; }

        [DataMember]
        public string ExtraInfo { get; set; }

        [DataMember]
        public string AccountName { get; set; }

        [DataMember]
        public string AccountNumber { get; set; }
    }
}
