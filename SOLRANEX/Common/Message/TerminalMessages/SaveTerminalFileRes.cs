/*
 * Response to a terminal file save, returning configuration content as a string together with a
 * serial number.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SaveTerminalFileRes : TransformResponseBase
    {
        [DataMember]
        public string ConfigurationContent { get; set; }

        [DataMember]
        public string SerialNumber { get; set; }
    }
}
