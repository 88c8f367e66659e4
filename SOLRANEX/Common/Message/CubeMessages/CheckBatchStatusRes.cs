using Framework.Definitions.Cube;
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// Status of the batch asked for and the number of the batch now open.
    /// </summary>
    [DataContract]
    public class CheckBatchStatusRes : CubeResponseBase
    {
        [DataMember]
        public string Status { get; set; }

        /// <summary>
        /// Text, like the request's BatchID. It can differ from the batch that was asked about.
        /// </summary>
        [DataMember]
        public string BatchID { get; set; }
    }
}
