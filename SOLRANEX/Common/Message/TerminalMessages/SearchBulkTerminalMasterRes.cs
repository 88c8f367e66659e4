/*
 * Response listing the BulkTerminalMasterModel rows returned by a bulk terminal master search.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SearchBulkTerminalMasterRes : TransformResponseBase
    {
        [DataMember]
        public List<BulkTerminalMasterModel> BulkTerminalMasters { get; set; }
    }
}
