using Common.DbPropertyLayer;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.MerchantMessages
{
    /// <summary>
    /// Adds, edits or deletes a merchant with its channel accounts, settlement, limits and MDR.
    /// </summary>
    [DataContract]
    public class SaveMerchantReq : SaveMerchantReqBase
    {
        /// <summary>
        /// Lists let a merchant hold several accounts of each kind. A null list and an empty list
        /// serialize differently.
        /// </summary>
        [DataMember]
        public List<MPGSAccountVM> MerchantMPGSAccount { get; set; }

        [DataMember]
        public List<MiGSAccountVM> MerchantMiGSAccount { get; set; }

        /// <summary>
        /// Named MerchantCyberSourceAccount, while SaveMerchantOldReq uses CyberSourceAccount, so
        /// the two requests write different element names.
        /// </summary>
        [DataMember]
        public List<CyberSourceAccountVM> MerchantCyberSourceAccount { get; set; }
    }
}
