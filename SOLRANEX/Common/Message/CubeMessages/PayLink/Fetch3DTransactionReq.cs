using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// The pay page asks for the card payment that waits for its card holder's 3-D Secure authentication (TransactionToken:
    /// its token), to send the holder to the ACS.
    /// </summary>
    [DataContract]
    public class Fetch3DTransactionReq : PayLinkRequestBase
    {
        /// <summary>
        /// The same token that DorreNoCardReq later sends back as ThreeDSTxnId.
        /// </summary>
        [DataMember]
        public string TransactionToken { get; set; }
    }
}
