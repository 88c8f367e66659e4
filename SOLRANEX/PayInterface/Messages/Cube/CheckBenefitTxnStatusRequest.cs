using System.Runtime.Serialization;
using PayInterface.Messages.Cube.Base;

namespace PayInterface.Messages.Cube
{
    /// <summary>Asks the state of a Benefit payment (ExtraInfo: the payment's reference of the pay page).</summary>
    [DataContract]
    public class CheckBenefitTxnStatusRequest : PayLinkRequestBase
    {
        /// <summary>
        /// Under DataContract only DataMember members are serialized, so this attribute must stay.
        /// </summary>
        [DataMember]
        public string ExtraInfo { get; set; }
    }
}
