using System.Runtime.Serialization;
using PayInterface.Messages.Cube.Base;

namespace PayInterface.Messages.Cube
{
    /// <summary>Marks a payment order paid by a payment of the pay page (wallet, QR, Benefit).</summary>
    [DataContract]
    public class ConfirmPaymentOrderRequest : PayLinkRequestBase
    {
        [DataMember]
        public string OrderId { get; set; }

        [DataMember]
        public string PaymentRefNumber { get; set; }

        [DataMember]
        public string BraroNiaTxnSource { get; set; }

        [DataMember]
        public string PayerName { get; set; }
    }
}
