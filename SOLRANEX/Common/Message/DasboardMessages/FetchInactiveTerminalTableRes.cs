/*
 * Returns the terminal rows as a list of TerminalActvity; the list is null unless the sender
 * assigns it.
 */
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.DasboardMessages
{
    [DataContract]
    public class FetchInactiveTerminalTableRes : TransformResponseBase
    {
        [DataMember]
        public List<TerminalActvity> Terminals { get; set; }

    }
}
