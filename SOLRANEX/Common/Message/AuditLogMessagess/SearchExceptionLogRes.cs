/*
 * Response listing the exception log entries found by a search, as full ExceptionLog records.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.AuditLogMessagess
{
    [DataContract]
    public class SearchExceptionLogRes : TransformResponseBase
    {
        [DataMember]
        public List<ExceptionLog> Logs { get; set; }
    }
}
