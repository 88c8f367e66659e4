/*
 * Request that saves a configuration profile sent as the FormData string. It carries the acting
 * user's id, name, IP address and session identifier, plus the update timing.
 */
using System;
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SaveConfigurationProfileReq : TransformRequestBase
    {
        [DataMember]
        public string FormData { get; set; }

        [DataMember]
        public string IPAddress { get; set; }

        [DataMember]
        public bool IsUpdateNow { get; set; }

        [DataMember]
        public string SessionIdentifier { get; set; }

        /// <summary>
        /// Unlike in AssignTerminalsToTemplateReq, TimeFrom and TimeTo are not nullable here, so an
        /// unset value is DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime TimeFrom { get; set; }

        [DataMember]
        public DateTime TimeTo { get; set; }

        [DataMember]
        public DateTime? UpdateStartDate { get; set; }

        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public string UserName { get; set; }
    }
}
