/*
 * Request for the terminals of a bank and app version; IsHardware is nullable, so it can be left
 * unset instead of true or false.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class FetchAllTerminalReq : TransformRequestBase
    {
        [DataMember]
        public int AppVersionId { get; set; }

        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public bool? IsHardware { get; set; }
    }
}
