/*
 * Dashboard merchant counts: all merchants and the active ones, each a long and sent as two
 * separate values.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.DasboardMessages
{
    [DataContract]
    public class FetchActiveMerchantRes : TransformResponseBase
    {
        [DataMember]
        public long TotalMerchantsCount { get; set; }

        [DataMember]
        public long TotalActiveMerchantsCount { get; set; }
    }
}
