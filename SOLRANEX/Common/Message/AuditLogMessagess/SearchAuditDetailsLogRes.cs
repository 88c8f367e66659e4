/*
 * Response listing the rows found by a SearchAuditDetailsLogReq as SearchAuditDetailsLog records.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.AuditLogMessagess
{
    [DataContract]
    public class SearchAuditDetailsLogRes : TransformResponseBase
    {
        [DataMember]
        public List<SearchAuditDetailsLog> AuditDetailsLog { get; set; }
    }
}
