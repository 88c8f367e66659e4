/*
 * Plain data contract with no logic, sent after the POS takes an invoice payment; the amount comes
 * as both a long and a decimal, and which one a receiver uses is not set here.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.Constants;
using Framework.Definitions.Cube;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// Tells the invoice host that the POS collected an invoice payment (AmountTrxn in the minor unit, or Amount).
    /// </summary>
    [DataContract]
    public class NotifyInvoiceReq : CubeRequestBase
    {
        [DataMember]
        public long ServiceId { get; set; }

        [DataMember]
        public List<FieldData> Fields { get; set; }

        [DataMember]
        public List<ServiceData> Services { get; set; }

        /// <summary>
        /// Both AmountTrxn and Amount default to 0 when unset, so a zero alone does not show which
        /// one was filled.
        /// </summary>
        [DataMember]
        public long AmountTrxn { get; set; }

        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public string Currency { get; set; }

        /// <summary>
        /// An unset PaymentMethod holds the enum's zero value.
        /// </summary>
        [DataMember]
        public InvoicePaymentMethod PaymentMethod { get; set; }

        [DataMember]
        public string ReferneceNumber { get; set; }

        [DataMember]
        public string InvoiceNo { get; set; }

        [DataMember]
        public string CheqNum { get; set; }

        [DataMember]
        public string SystemTraceNr { get; set; }

        [DataMember]
        public string MobileNo { get; set; }
    }
}
