/*
 * Response listing balance audit rows as SearchBalanceAudit records for a balance management
 * search.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.BalanceManagement
{
    [DataContract]
    public class SearchBalanceManagementRes : TransformResponseBase
    {
        [DataMember]
        public List<SearchBalanceAudit> BalanceAudit { get; set; }
    }
}
