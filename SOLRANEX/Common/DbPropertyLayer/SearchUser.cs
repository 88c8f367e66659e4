using System.Runtime.Serialization;

namespace Common.DbPropertyLayer
{
    /// <summary>
    /// Under [DataContract], only members marked [DataMember] are serialized. A field added without
    /// the mark never reaches the portal.
    /// </summary>
    [DataContract]
    public class SearchUser : UserProfile
    {

        // UserProfile is a data contract: the search's own fields travel to the portal as its members.
        [DataMember]
        public virtual string CreatedByUserName { get; set; }
        [DataMember]
        public virtual int TotalCount { get; set; }
        [DataMember]
        public int AuditsCount { get; set; }
        [DataMember]
        public virtual bool IsLockForPipelineApproval { get; set; }

    }
}
