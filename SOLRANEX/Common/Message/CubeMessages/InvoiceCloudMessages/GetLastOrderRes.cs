using System.Runtime.Serialization;
using Framework.Definitions.Cube;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// The terminal's last open payment order (Amount in the minor unit); Success as text.
    /// </summary>
    [DataContract]
    public class GetLastOrderRes : CubeResponseBase
    {
        /// <summary>
        /// Success is text here, unlike the bool Success of ExecuteTransactionRes. Compare the
        /// value as sent.
        /// </summary>
        [DataMember]
        public string Success { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public string TerminalId { get; set; }

        [DataMember]
        public string MerchantId { get; set; }

        /// <summary>
        /// The order id is text here, while GetOrderDetailsReq sends it as a long.
        /// </summary>
        [DataMember]
        public string OrderId { get; set; }

        [DataMember]
        public string PayerName { get; set; }

        [DataMember]
        public string PaymentMethod { get; set; }

        /// <summary>
        /// Text in the minor unit, e.g. "500" for 5.00 in a two-decimal currency.
        /// </summary>
        [DataMember]
        public string Amount { get; set; }
    }
}
