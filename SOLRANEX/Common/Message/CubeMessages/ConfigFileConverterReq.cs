using Framework.Definitions.Cube;
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// Address (http/https) of a terminal configuration XML to convert to JSON.
    /// </summary>
    [DataContract]
    public class ConfigFileConverterReq : CubeRequestBase
    {
        /// <summary>
        /// A string rather than a Uri, and nothing on this type checks its form.
        /// </summary>
        [DataMember]
        public string ConfigXmlUrl { get; set; }
    }
}
