using System.Runtime.Serialization;
using Common.Constants;
using Framework.Definitions.Cube;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// Tells the invoice host that the POS collected a payment order (AmountTrxn in the minor unit).
    /// </summary>
    [DataContract]
    public class NotifyOrderPaymentReq : CubeRequestBase
    {
        [DataMember]
        public long OrderId { get; set; }

        [DataMember]
        public InvoicePaymentMethod PaymentMethod { get; set; }

        /// <summary>
        /// AmountTrxn is an int here but a long in NotifyInvoiceReq, so minor-unit amounts above
        /// 2,147,483,647 do not fit.
        /// </summary>
        [DataMember]
        public int AmountTrxn { get; set; }
    }
}
