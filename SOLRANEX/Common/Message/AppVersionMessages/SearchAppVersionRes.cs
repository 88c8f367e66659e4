/*
 * Response listing application version search rows as SearchAppVersion records rather than full
 * ApplicationVersion entities.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.AppVersionMessages
{
    [DataContract]
    public class SearchAppVersionRes : TransformResponseBase
    {
        [DataMember]
        public List<SearchAppVersion> AppVersions { get; set; }
    }
}
