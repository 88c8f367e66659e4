/*
 * Numeric merchant and terminal identifiers plus a hash, sent to look up a merchant's details.
 */
using System.Runtime.Serialization;

namespace INVCHost.Communicator.Messages
{
    [DataContract]
    public class FetchMerchantDetailsRequest
    {
        /// <summary>
        /// EmitDefaultValue false leaves any zero or null member here out of the serialized output.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public decimal MerchantId { get; set; }

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public long TerminalId { get; set; }

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string SecureHash { get; set; }
    }
}
