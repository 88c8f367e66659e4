/*
 * Defines the terminal, merchant, hash, timestamp, client, amount and currency fields that the
 * derived request messages share; DataContractSerializer writes these base members before each
 * subclass's own.
 */
using System.Runtime.Serialization;

namespace PayInterface.Messages.Cube.Base
{
    [DataContract]
    public class PayLinkRequestBase
    {
        [DataMember]
        public string TerminalId { get; set; }
        [DataMember]
        public string MerchantId { get; set; }
        [DataMember]
        public string SecureHash { get; set; }
        [DataMember]
        public string DateTimeLocalTrxn { get; set; }


        [DataMember]
        public string ClientId { get; set; }

        [DataMember]
        public string Amount { get; set; }

        [DataMember]
        public string Currency { get; set; }
    }
}
