using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PayInterface.Models
{
    /// <summary>
    /// The sub merchants of a MoMo Pay master order as PayInterface sends them to the Cube.
    /// </summary>
    [DataContract]
    public class MomoPaySubMerchantsData
    {
        [DataMember]
        public List<MomoPaySubMerchantData> SubMerchantsData { get; set; }
    }
}
