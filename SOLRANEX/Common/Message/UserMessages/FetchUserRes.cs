/*
 * Returns the user's profile, the approval module ids the user can access, and a flag for whether
 * the user is locked for pipeline approval.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.UserMessages
{
    [DataContract]
    public class FetchUserRes : TransformResponseBase
    {
        [DataMember]
        public List<int> ApprovalModuleAccessList { get; set; }

        [DataMember]
        public bool IsLockForPipelineApproval { get; set; }

        [DataMember]
        public UserProfile User { get; set; }
    }
}
