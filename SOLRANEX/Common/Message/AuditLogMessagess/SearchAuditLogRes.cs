/*
 * Response listing the rows found by a SearchAuditLogReq as SearchAuditLog records.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.AuditLogMessagess
{
    [DataContract]
    public class SearchAuditLogRes : TransformResponseBase
    {
        [DataMember]
        public List<SearchAuditLog> AuditLogs { get; set; }
    }
}
