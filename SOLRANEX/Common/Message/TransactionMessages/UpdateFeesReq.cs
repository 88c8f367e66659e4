/*
 * Carries one whole Fees record from Common.DbPropertyLayer as the fee update to apply.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class UpdateFeesReq : TransformRequestBase
    {
        [DataMember]
        public Fees Fees { get; set; }
    }
}
