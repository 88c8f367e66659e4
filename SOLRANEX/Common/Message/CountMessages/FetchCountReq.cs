/*
 * Request for the count of the entity kind named by the CountEntities value in Entity; BankId,
 * TerminalTypeId and merchantRefID are non-nullable and read 0 when unset.
 */
using System.Runtime.Serialization;
using Framework.Definitions;
using Framework.Definitions.Transform;

namespace Common.Message.CountMessages
{
    [DataContract]
    public class FetchCountReq : TransformRequestBase
    {
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public CountEntities Entity { get; set; }

        [DataMember]
        public int TerminalTypeId { get; set; }

        [DataMember]
        public int merchantRefID { get; set; }
    }
}
