using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// The pay page asks which channels the merchant's terminal takes; PaymentMethod is the one the order asks for
    /// (PayInterface.Enums.PaymentMethod: 1 card, 2 wallet, 3 both), empty for any.
    /// </summary>
    [DataContract]
    public class CheckPaymentMethodReq : PayLinkRequestBase
    {
        /// <summary>
        /// Null, not 0, means any channel. 0 is none of the listed methods.
        /// </summary>
        [DataMember]
        public int? PaymentMethod { get; set; }
    }
}
