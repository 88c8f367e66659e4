/*
 * Response listing exception log entries as full ExceptionLog records, the same type
 * SearchExceptionLogRes returns.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.AuditLogMessagess
{
    [DataContract]
    public class FetchAllExceptionLogRes : TransformResponseBase
    {
        [DataMember]
        public List<ExceptionLog> ExceptionLogs { get; set; }
    }
}
