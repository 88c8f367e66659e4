/*
 * Response returning a single transaction route in Route, which is null when the server sets none.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.BankMessages
{
    [DataContract]
    public class FetchTransactionRouteRes : TransformResponseBase
    {
        [DataMember]
        public TransactionRoute Route { get; set; }
    }
}
