using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.AppVersionMessages
{
    /// <summary>
    /// Assigns an application version to terminals: now, or from UpdateStartDate within the daily window
    /// UpdateTimeFrom–UpdateTimeTo (only their time of day is kept).
    /// </summary>
    [DataContract]
    public class AssignAppVersionToTerminalsReq : TransformRequestBase
    {
        [DataMember]
        public int AppVersionId { get; set; }

        /// <summary>
        /// Whole Terminal objects are sent, not just their ids.
        /// </summary>
        [DataMember]
        public List<Terminal> Terminals { get; set; }

        [DataMember]
        public bool IsUpdateNow { get; set; }

        /// <summary>
        /// The three schedule fields are nullable because they are needed only when IsUpdateNow is
        /// false.
        /// </summary>
        [DataMember]
        public DateTime? UpdateStartDate { get; set; }

        [DataMember]
        public DateTime? UpdateTimeFrom { get; set; }

        [DataMember]
        public DateTime? UpdateTimeTo { get; set; }
    }
}
