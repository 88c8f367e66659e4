/*
 * Plain data contract for one invoice entry in FetchInvoiceRes.Invoices; every member is text, so
 * amounts, dates and the partial-payment flag reach the reader unparsed.
 */
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// An invoice due, formatted for the POS (AmountTrxn in the currency's minor unit).
    /// </summary>
    [DataContract]
    public class InvoiceData
    {
        [DataMember]
        public string InvoiceNo { get; set; }

        /// <summary>
        /// Amount and AmountTrxn are filled separately, and nothing here makes them describe the
        /// same value.
        /// </summary>
        [DataMember]
        public string Amount { get; set; }

        [DataMember]
        public string AmountTrxn { get; set; }

        [DataMember]
        public string Currency { get; set; }

        [DataMember]
        public string DueDate { get; set; }

        [DataMember]
        public string AllowPartialPayment { get; set; }

        [DataMember]
        public string DisplayData { get; set; }

        [DataMember]
        public string Title { get; set; }

        [DataMember]
        public string ValidationMsg { get; set; }
    }
}
