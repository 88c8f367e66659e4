using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// A payment order (OrderId: its key, the POID) paid on the pay page (Cube action ConfirmPaymentOrder): the payment's
    /// reference and source (a BraroNiaSource name) and the payer.
    /// </summary>
    [DataContract]
    public class ConfirmPaymentOrderReq : PayLinkRequestBase
    {
        /// <summary>
        /// The POID, carried as a string.
        /// </summary>
        [DataMember]
        public string OrderId { get; set; }

        [DataMember]
        public string PaymentRefNumber { get; set; }

        /// <summary>
        /// Holds a BraroNiaSource member's name, so renaming such a member changes what is sent.
        /// </summary>
        [DataMember]
        public string BraroNiaTxnSource { get; set; }

        [DataMember]
        public string PayerName { get; set; }
    }
}
