/*
 * Response carrying one TerminalFile, the same type ConfTabModel lists for a profile's files.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class FetchTerminalFileRes : TransformResponseBase
    {
        [DataMember]
        public TerminalFile File { get; set; }
    }
}
