using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>The cards that a customer of the merchant saved (Cube action GetAllCardsForCustomerToken).</summary>
    [DataContract]
    public class GetAllCardsForCustomerTokenReq : PayLinkRequestBase
    {
        /// <summary>
        /// Named CustomerId and SessionId, not TokenCustomerId and TokenCustomerSession as in
        /// DorreNoCardReq.
        /// </summary>
        [DataMember]
        public string CustomerId { get; set; }

        [DataMember]
        public string SessionId { get; set; }
    }
}
