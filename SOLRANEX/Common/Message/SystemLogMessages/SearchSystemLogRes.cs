/*
 * Response returning the matched log entries as a list of SearchSystemLog rows.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.SystemLogMessages
{
    [DataContract]
    public class SearchSystemLogRes : TransformResponseBase
    {
        [DataMember]
        public List<SearchSystemLog> SystemLogs { get; set; }
    }
}
