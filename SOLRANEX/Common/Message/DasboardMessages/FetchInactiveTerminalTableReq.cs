/*
 * Request for a bank's inactive-terminal table, carrying the bank id and a SystemPrefrence object
 * under DataContract serialization.
 */
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;
using System.Runtime.Serialization;

namespace Common.Message.DasboardMessages
{
    [DataContract]
    public class FetchInactiveTerminalTableReq : TransformRequestBase
    {
        [DataMember]
        public SystemPrefrence RequestPref { get; set; }

        [DataMember]
        public long BankId { get; set; }
    }
}
