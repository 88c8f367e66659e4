/*
 * Carries a whole TransactionRoute record to save as one DataMember rather than as separate
 * fields.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionRouteMessages
{
    [DataContract]
    public class SaveTransactionRouteReq : TransformRequestBase
    {
        [DataMember]
        public TransactionRoute Route { get; set; }
    }
}
