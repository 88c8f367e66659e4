using System.Runtime.Serialization;
using System.Collections.Generic;

namespace PayInterface.Messages.Cube
{
    [DataContract]
    public class GetAllCardsForCustomerTokenRes : PayLinkResponseBase
    {
        [DataMember]
        public List<TokenizedCard> cardsLists { get; set; }
    }
}
