using Common.DbPropertyLayer;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.MerchantMessages
{
    /// <summary>
    /// A SaveMerchantReq as pipelines serialized it before merchants had several gateway accounts per kind.
    /// </summary>
    [DataContract]
    public class SaveMerchantOldReq : SaveMerchantReqBase
    {
        /// <summary>
        /// These use the same member names as SaveMerchantReq but hold single objects, not lists,
        /// so a payload of one shape does not fit the other.
        /// </summary>
        [DataMember]
        public MPGSAccount MerchantMPGSAccount { get; set; }

        [DataMember]
        public MiGSAccount MerchantMiGSAccount { get; set; }

        [DataMember]
        public CyberSourceAccount CyberSourceAccount { get; set; }
    }
}
