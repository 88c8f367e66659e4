using System.Runtime.Serialization;
using Framework.Definitions.Cube;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// Asks for the payment order the POS is about to collect.
    /// </summary>
    [DataContract]
    public class GetOrderDetailsReq : CubeRequestBase
    {
        /// <summary>
        /// A long that reads 0 when not sent.
        /// </summary>
        [DataMember]
        public long OrderId { get; set; }

        [DataMember]
        public string MobileNumber { get; set; }
    }
}
