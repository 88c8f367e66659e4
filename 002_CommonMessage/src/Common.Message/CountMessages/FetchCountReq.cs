using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.CountMessages
{
    [DataContract]
    public class FetchCountReq : TransformRequestBase
    {
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public Terminal Entity { get; set; }

        [DataMember]
        public int TerminalTypeId { get; set; }

        [DataMember]
        public int merchantRefID { get; set; }
    }
}
