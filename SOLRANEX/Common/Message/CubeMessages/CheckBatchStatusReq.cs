using Framework.Definitions.Cube;
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// Status inquiry of a batch of a terminal (node) and merchant.
    /// </summary>
    [DataContract]
    public class CheckBatchStatusReq : CubeRequestBase
    {
        [DataMember]
        public string NID { get; set; }

        /// <summary>
        /// Text rather than a number, so any leading zeros are kept exactly as sent.
        /// </summary>
        [DataMember]
        public string BatchID { get; set; }
    }
}
