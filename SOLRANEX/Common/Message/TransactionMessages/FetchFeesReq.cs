/*
 * Fees lookup by optional bank, id, system flag and type id; only BankId is nullable, so Id and
 * TypeId arrive as 0 and IsSystem as false when absent.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class FetchFeesReq : TransformRequestBase
    {
        [DataMember]
        public long? BankId { get; set; }

        [DataMember]
        public long Id { get; set; }

        [DataMember]
        public bool IsSystem { get; set; }

        [DataMember]
        public int TypeId { get; set; }
    }
}
