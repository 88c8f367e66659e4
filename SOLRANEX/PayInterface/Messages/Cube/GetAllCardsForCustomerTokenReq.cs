using System.Runtime.Serialization;
using PayInterface.Messages.Cube.Base;

namespace PayInterface.Messages.Cube
{
    /// <summary>The saved cards of a merchant's customer (tokenization).</summary>
    [DataContract]
    public class GetAllCardsForCustomerTokenReq : PayLinkRequestBase
    {
        [DataMember]
        public string CustomerId { get; set; }

        [DataMember]
        public string SessionId { get; set; }
    }
}
