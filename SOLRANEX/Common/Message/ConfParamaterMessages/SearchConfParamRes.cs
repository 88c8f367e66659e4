/*
 * Search result listing the matching configuration parameters as SearchConfParameter rows; null
 * when the server sets none.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.ConfParamaterMessages
{
    [DataContract]
    public class SearchConfParamRes : TransformResponseBase
    {
        [DataMember]
        public List<SearchConfParameter> ConfParams { get; set; }
    }
}
