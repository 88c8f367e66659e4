using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class ValidateBulkTerminalReq : TransformRequestBase
    {
        /// <summary>The uploaded file to validate again (bulk worker); empty when the portal uploads a new file.</summary>
        [DataMember]
        public long? BulkTerminalMasterId { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public string FilePath { get; set; }

        [DataMember]
        public long BankId { get; set; }

        /// <summary>The file's rows as JSON: one object (or list of Key/Value pairs) per terminal, keyed by column name.</summary>
        [DataMember]
        public string Terminals { get; set; }

        /// <summary>
        /// Set independently of Terminals; nothing in this class keeps this count equal to the
        /// number of rows in the JSON.
        /// </summary>
        [DataMember]
        public int TerminalCount { get; set; }

        /// <summary>
        /// Plain bool, so an unset value arrives as false.
        /// </summary>
        [DataMember]
        public bool IsFromPortal { get; set; }
    }
}
