using System.Runtime.Serialization;
using Framework.Definitions.Cube;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// The payment reference the Cube gave the order's payment.
    /// </summary>
    [DataContract]
    public class NotifyOrderPaymentRes : CubeResponseBase
    {
        /// <summary>
        /// With no Name set, the property name is the wire name, so renaming it changes the
        /// contract.
        /// </summary>
        [DataMember]
        public string ReferenceNumber { get; set; }
    }
}
