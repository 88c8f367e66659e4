/*
 * Returns the active terminal values as a list of DashBoardValues; the list stays null until it is
 * set.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.Message.DasboardMessages.Dashboard;
using Framework.Definitions.Transform;

namespace Common.Message.DasboardMessages
{
    [DataContract]
    public class FetchActiveTerminalsRes : TransformResponseBase
    {
        [DataMember]
        public List<DashBoardValues> Result { get; set; }
    }
}
