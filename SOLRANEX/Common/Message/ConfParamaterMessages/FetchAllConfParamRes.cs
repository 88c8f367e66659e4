/*
 * Response returning configuration parameters as a list of ConfParameter; null when the server
 * sets none.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.ConfParamaterMessages
{
    [DataContract]
    public class FetchAllConfParamRes : TransformResponseBase
    {
        [DataMember]
        public List<ConfParameter> ConfParameters { get; set; }
    }
}
