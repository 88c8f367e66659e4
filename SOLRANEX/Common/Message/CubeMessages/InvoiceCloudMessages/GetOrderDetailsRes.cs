using System.Runtime.Serialization;
using Framework.Definitions.Cube;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// The order to collect: its amount in the minor unit, currency, biller reference and payer.
    /// </summary>
    [DataContract]
    public class GetOrderDetailsRes : CubeResponseBase
    {
        /// <summary>
        /// The order id comes back as text, though the request sends a long.
        /// </summary>
        [DataMember]
        public string OrderId { get; set; }

        /// <summary>
        /// AmountTrxn is text in the minor unit; Currency names the unit.
        /// </summary>
        [DataMember]
        public string AmountTrxn { get; set; }

        [DataMember]
        public string Currency { get; set; }

        [DataMember]
        public string BillerRefNumber { get; set; }

        [DataMember]
        public string AccountName { get; set; }
    }
}
