using Common.DbPropertyLayer;
using Framework.Definitions;
using System.Collections.Generic;

namespace Common.Message.Framework.core
{
    /// <summary>
    /// A merchant's payment channels: its card-gateway accounts (MPGS, CyberSource, EPG), the capture mode of each
    /// and the merchant data the gateways are sent (for a sub-merchant: the data of the merchant that supports its services).
    /// </summary>
    public class FetchMerchantChannelRes : ResponseBase
    {
        /// <summary>
        /// For a sub-merchant, the merchant that supports its services; the fields below are sent
        /// to the gateways.
        /// </summary>
        public int MerchantRefIdForSupportServices { get; set; }
        public decimal MerchantAcqIdForSupportServices { get; set; }
        public string MerchantName { get; set; }
        public string Address1 { get; set; }
        public int? CategoryCodeId { get; set; }
        public long? CountryId { get; set; }
        public long? StateId { get; set; }

        /// <summary>
        /// Capture-mode flags, each read for its own gateway.
        /// </summary>
        public bool Enforce3DSecure { get; set; }
        public bool IsAuthCaptureMPGS { get; set; }
        public bool IsAuthCaptureOneShotMPGS { get; set; }
        public bool IsAuthCaptureEPG { get; set; }
        public bool IsDomesticRoute { get; set; }
        public bool IsSingleMessageForMeeza { get; set; }

        /// <summary>
        /// Lists despite the Id names, since a merchant may hold several accounts per gateway,
        /// while EPG has one nullable id.
        /// </summary>
        public List<MPGSAccountVM> MPGSAccountId { get; set; }
        public List<CyberSourceAccountVM> CyberSourceAccountId { get; set; }
        public long? EPGAccountId { get; set; }

        /// <summary>
        /// Notification URLs with their secret keys, for the merchant and its aggregator; keep the
        /// keys out of logs.
        /// </summary>
        public string NotifyURL { get; set; }
        public string NotifySecretKey { get; set; }
        public string AggNotifyURL { get; set; }
        public string AggNotifySecretKey { get; set; }
    }
}
