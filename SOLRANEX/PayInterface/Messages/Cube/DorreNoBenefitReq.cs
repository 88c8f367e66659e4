using System.Runtime.Serialization;
using PayInterface.Messages.Cube.Base;

namespace PayInterface.Messages.Cube
{
    /// <summary>Starts a Benefit (debit card) payment of an order.</summary>
    [DataContract]
    public class DorreNoBenefitReq : PayLinkRequestBase
    {
        [DataMember]
        public string AmountTrxn { get; set; }

        [DataMember]
        public string MerchantReference { get; set; }

        [DataMember]
        public string OrderId { get; set; }

        [DataMember]
        public string ExtraInfo { get; set; }
    }
}
