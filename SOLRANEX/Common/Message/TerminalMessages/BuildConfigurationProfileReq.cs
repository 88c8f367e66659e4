/*
 * Request to build a configuration profile's screen; BankId, ConfigProfileId and IsTerminal are
 * all nullable and may be left unset.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class BuildConfigurationProfileReq : TransformRequestBase
    {
        [DataMember]
        public long? BankId { get; set; }

        [DataMember]
        public long? ConfigProfileId { get; set; }

        [DataMember]
        public bool? IsTerminal { get; set; }
    }
}
