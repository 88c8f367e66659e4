/*
 * Search result listing the matching transaction routes as SearchTransactionRoute rows; null when
 * the server sets none.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.BankMessages
{
    [DataContract]
    public class SearchTransactionRouteRes : TransformResponseBase
    {
        [DataMember]
        public List<SearchTransactionRoute> Routes { get; set; }
    }
}
