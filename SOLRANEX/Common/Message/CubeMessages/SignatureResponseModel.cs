/*
 * Adds a response code and a message, both strings, to the members of CubeResponseBase for the
 * terminal that uploaded a signature.
 */
using Framework.Definitions.Cube;
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// Answer to a signature upload.
    /// </summary>
    [DataContract]
    public class SignatureResponseModel : CubeResponseBase
    {
        [DataMember]
        public string ResponseCode { get; set; }

        [DataMember]
        public string Message { get; set; }
    }
}
