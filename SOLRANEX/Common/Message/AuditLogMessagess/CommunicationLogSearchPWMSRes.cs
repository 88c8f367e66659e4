/*
 * Response listing the communication log rows of a PWMS search, with the row type taken from the
 * Tahweel messages namespace.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.Message.TahweelMessages;
using Framework.Definitions.Transform;

namespace Common.Message.AuditLogMessagess
{
    [DataContract]
    public class CommunicationLogSearchPWMSRes : TransformResponseBase
    {
        [DataMember]
        public List<CommunicationLogPwmsSearch> Logs { get; set; }
    }
}
