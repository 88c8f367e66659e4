using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.ConfParamaterMessages
{
    /// <summary>
    /// Saves a configuration parameter. IsFromTemplate: the bank's template screens overwrite an existing key
    /// instead of being refused as a duplicate.
    /// </summary>
    [DataContract]
    public class SaveConfParamReq : TransformRequestBase
    {
        [DataMember]
        public ConfParameter ConfParameter { get; set; }

        /// <summary>
        /// Defaults to false when left out.
        /// </summary>
        [DataMember]
        public bool IsFromTemplate { get; set; }
    }
}
