/*
 * Request contract for saving a list of terminal files against a configuration profile and a
 * template, with the node, the session and the calling user's id, name and IP address sent
 * alongside.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SaveTerminalFileReq : TransformRequestBase
    {
        [DataMember]
        public int ConfigurationProfileId { get; set; }

        /// <summary>
        /// A null list and an empty list serialize differently, and the data member is not marked
        /// required, so the contract itself demands no entries.
        /// </summary>
        [DataMember]
        public List<TerminalFile> Files { get; set; }

        [DataMember]
        public string IPAddress { get; set; }

        [DataMember]
        public int NodeId { get; set; }

        [DataMember]
        public string SessionIdentifier { get; set; }

        [DataMember]
        public int TemplateId { get; set; }

        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public string UserName { get; set; }
    }
}
