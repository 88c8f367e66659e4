/*
 * Asks for a bank's hosts; IsGetway and IsMIGSMPGS are two booleans sent with BankId, both false
 * unless set.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.HostMessages
{
    [DataContract]
    public class FetchAllHostReq : TransformRequestBase
    {
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public bool IsGetway { get; set; }

        [DataMember]
        public bool IsMIGSMPGS { get; set; }
    }
}
