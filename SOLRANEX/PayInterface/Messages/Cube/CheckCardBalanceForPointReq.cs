using System.Runtime.Serialization;
using PayInterface.Messages.Cube.Base;

namespace PayInterface.Messages.Cube
{
    /// <summary>Asks the touch points of a card and what they pay of the amount.</summary>
    [DataContract]
    public class CheckCardBalanceForPointReq : PayLinkRequestBase
    {
        [DataMember]
        public string PAN { get; set; }

        [DataMember]
        public string DateExpiration { get; set; }

        [DataMember]
        public string CardHolderName { get; set; }

        /// <summary>
        /// This amount is sent as text, whereas AmountTrxn in CheckBenefitTxnStatusResponse is an
        /// int.
        /// </summary>
        [DataMember]
        public string AmountTrxn { get; set; }
    }
}
