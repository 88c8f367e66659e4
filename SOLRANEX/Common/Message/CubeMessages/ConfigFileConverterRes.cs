/*
 * Response with the converted JSON in JsonResponse as a string, beside ActionCode and Message; all
 * three read null when unset.
 */
using Framework.Definitions.Cube;
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// The terminal configuration as JSON.
    /// </summary>
    [DataContract]
    public class ConfigFileConverterRes : CubeResponseBase
    {
        [DataMember]
        public string ActionCode { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public string JsonResponse { get; set; }
    }
}
