using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// A payment method the biller accepts.
    /// </summary>
    [DataContract]
    public class PayemntMethodData
    {
        /// <summary>
        /// The contract name is the class name as spelled, so renaming the class changes it.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Method { get; set; }
    }
}
