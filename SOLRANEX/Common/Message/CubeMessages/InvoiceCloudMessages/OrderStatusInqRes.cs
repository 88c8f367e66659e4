using System.Runtime.Serialization;
using Framework.Definitions.Cube;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// The order's status (text and code), its payment reference and source; Success as text.
    /// </summary>
    [DataContract]
    public class OrderStatusInqRes : CubeResponseBase
    {
        [DataMember]
        public string Success { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public string OrderStatus { get; set; }

        /// <summary>
        /// OrderStatus is the text and OrderStatusCode the code of the same status, and both are
        /// strings.
        /// </summary>
        [DataMember]
        public string OrderStatusCode { get; set; }

        [DataMember]
        public string TransactionRefNo { get; set; }

        /// <summary>
        /// The payment's source as text.
        /// </summary>
        [DataMember]
        public string BraroNiaTxnSource { get; set; }
    }
}
