using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// The sub merchants of a MoMo Pay master order and their shares.
    /// </summary>
    [DataContract]
    public class MomoPaySubMerchantsData
    {
        [DataMember]
        public List<MomoPaySubMerchantData> SubMerchantsData { get; set; }
    }
}
