using System.Runtime.Serialization;
using Framework.Definitions.Cube;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// The invoice host's reference of the payment and the text the POS prints.
    /// </summary>
    [DataContract]
    public class NotifyInvoiceRes : CubeResponseBase
    {
        /// <summary>
        /// Spelled ReferenceNumber here, unlike the request's ReferneceNumber.
        /// </summary>
        [DataMember]
        public string ReferenceNumber { get; set; }

        [DataMember]
        public string DisplayData { get; set; }
    }
}
