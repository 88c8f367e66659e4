/*
 * Returns a MerchantDashboard with DecimalFraction and a QR link address beside it. The dashboard
 * class has no DataContract, so DataContractSerializer writes all of its public read-write
 * properties.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.DasboardMessages
{
    [DataContract]
    public class FetchMerchantDashboardRes : TransformResponseBase
    {
        [DataMember]
        public MerchantDashboard Dashboard { get; set; }

        [DataMember]
        public int DecimalFraction { get; set; }

        [DataMember]
        public string QRLinkURL { get; set; }
    }
}
