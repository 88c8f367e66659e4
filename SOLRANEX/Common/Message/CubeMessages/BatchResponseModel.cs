/*
 * Reply to one batch upload chunk. It is sent as a data contract whose wire names are short keys
 * such as Code, NextChunk and LastStan rather than the property names.
 */
using Framework.Definitions.Cube;
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    [DataContract(Name = "BatchResponseModel")]
    public class BatchResponseModel : CubeResponseBase
    {
        [DataMember(Name = "Code")]
        public int ResponseCode { get; set; }
        [DataMember(Name = "NextChunk")]
        public int NextChunkSequnce { get; set; }
        [DataMember(Name = "Message")]
        public string Message { get; set; }
        [DataMember(Name = "LastStan")]
        public int LastStan { get; set; }


    }
}
