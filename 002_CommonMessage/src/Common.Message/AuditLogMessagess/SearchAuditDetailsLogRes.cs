using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.AuditLogMessagess
{
    [DataContract]
    public class SearchAuditDetailsLogRes : TransformResponseBase
    {
        [DataMember]
        public string AuditDetailsLog { get; set; }
    }
}
