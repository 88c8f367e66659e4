using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.ConfParamaterMessages
{
    /// <summary>Fetches one configuration parameter, by its Id or else by its key.</summary>
    [DataContract]
    public class FetchConfParamReq : TransformRequestBase
    {
        /// <summary>
        /// Id is 0 when not sent, and ParamKey is null when not sent.
        /// </summary>
        [DataMember]
        public long Id { get; set; }

        [DataMember]
        public string ParamKey { get; set; }
    }
}
