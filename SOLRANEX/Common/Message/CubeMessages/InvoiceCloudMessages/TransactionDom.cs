/*
 * Each element of SearchInvoiceTransactionsRes.Transactions is one of these. Only the [DataMember]
 * properties are serialized, each under its property name.
 */
using System;
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// An invoice paid on the terminal, as the POS lists it (Amount in the minor unit).
    /// </summary>
    [DataContract]
    public class TransactionDom
    {
        [DataMember]
        public string CardAcceptorIDcode { get; set; }

        [DataMember]
        public string CardAcceptorTerminalID { get; set; }

        [DataMember]
        public string MerchantId { get; set; }

        [DataMember]
        public string TerminalId { get; set; }

        /// <summary>
        /// This is the one typed value here. A DateTime cannot be null, so when it is absent it
        /// stays default(DateTime).
        /// </summary>
        [DataMember]
        public DateTime DateTimeLocalTrxn { get; set; }

        /// <summary>
        /// The amount is kept as text, so callers parse it before doing any arithmetic.
        /// </summary>
        [DataMember]
        public string Amount { get; set; }

        [DataMember]
        public string InvoiceNo { get; set; }

        [DataMember]
        public string SystemTraceNo { get; set; }

        [DataMember]
        public string DirectTrxref { get; set; }

        [DataMember]
        public string CarPlateNumber { get; set; }
    }
}
