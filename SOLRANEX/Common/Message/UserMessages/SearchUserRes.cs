/*
 * Returns the matching users as a list of SearchUser rows from Common.DbPropertyLayer.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.UserMessages
{
    [DataContract]
    public class SearchUserRes : TransformResponseBase
    {
        [DataMember]
        public List<SearchUser> Users { get; set; }
    }
}
