/*
 * Response for a bulk terminal details search: the matching rows as BulkTerminalDetailsModel
 * entries, with a single BulkTerminalMaster record sent alongside the list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class SearchBulkTerminalDetailsRes : TransformResponseBase
    {
        [DataMember]
        public List<BulkTerminalDetailsModel> BulkTerminalDetails { get; set; }

        [DataMember]
        public BulkTerminalMaster BulkTerminalMaster { get; set; }
    }
}
