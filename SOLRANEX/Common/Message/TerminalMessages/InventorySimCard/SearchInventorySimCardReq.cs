/*
 * SIM card inventory search with a nullable BankId and a SerialNumber string, both null when
 * unset.
 */
using System.Runtime.Serialization;

namespace Common.Message.TerminalMessages.InventorySimCard
{
    [DataContract]
    public class SearchInventorySimCardReq : SearchRequestBase
    {
        [DataMember]
        public long? BankId { get; set; }

        [DataMember]
        public string SerialNumber { get; set; }
    }
}
