/*
 * Holds one bank's settings row, linked by BankId, with boolean flags grouped by channel: POS and
 * e-commerce toggles, each with ICS and NPS variants and a MiGS option for ICS, a digital QR
 * toggle with per-scheme sub-flags, and single flags for further services.
 */
namespace Common.DbPropertyLayer
{
    /// <summary>
    /// The configuration of a bank: the channels and hosts it enables (host order per channel, "|"-separated host reference ids), QR and 3-D Secure options, the NPS acquirer codes and the light box look.
    /// </summary>
    public class BankConfiguration
    {
        public virtual long Id { get; set; }

        public virtual long BankId { get; set; }

        /// <summary>
        /// For example "3|7" names host reference ids 3 then 7 for POS; Ecommerce_HostOrder has the
        /// same form for e-commerce.
        /// </summary>
        public virtual string POS_HostOrder { get; set; }

        public virtual string Ecommerce_HostOrder { get; set; }

        public virtual string mVisaBin { get; set; }

        public virtual string EncryptTo { get; set; }

        public virtual string DomainNames { get; set; }

        public virtual string USSD { get; set; }

        /// <summary>
        /// The light box look: logo image bytes, and colour strings for the top bar and the pay
        /// button.
        /// </summary>
        public virtual byte[] LightBoxLogo { get; set; }

        public virtual string LightBoxTopBarColor { get; set; }

        public virtual string LightBoxButtonPayColor { get; set; }

        public virtual string PartnerMerchantName { get; set; }

        /// <summary>
        /// Acquirer codes per scheme and channel: NPS for POS and e-commerce, NPG for e-commerce
        /// only.
        /// </summary>
        public virtual string NPSPOSAcquirerCode { get; set; }

        public virtual string NPSECommerceAcquirerCode { get; set; }

        public virtual string NPGECommerceAcquirerCode { get; set; }

        public virtual bool IsEcommerce { get; set; }

        public virtual bool IsPos { get; set; }

        public virtual bool IsEcommerce_ICS { get; set; }

        public virtual bool IsPos_ICS { get; set; }

        /// <summary>
        /// Per-channel companions to the ICS flags above, one for e-commerce and one for POS.
        /// </summary>
        public virtual bool Ecommerce_ICS_IsMiGS { get; set; }

        public virtual bool Pos_ICS_IsMiGS { get; set; }

        public virtual bool IsEcommerce_NPS { get; set; }

        public virtual bool IsPos_NPS { get; set; }

        public virtual bool IsEcommerce_DRAVOLIN { get; set; }

        public virtual bool IsDigQR { get; set; }

        /// <summary>
        /// Sub-flags of IsDigQR naming the QR schemes mVisa, Tahweel and MasterPath.
        /// </summary>
        public virtual bool DigQR_IsmVisa { get; set; }

        public virtual bool DigQR_IsTahweel { get; set; }

        public virtual bool DigQR_IsMasterPath { get; set; }

        public virtual bool IsMerchantApp { get; set; }

        public virtual bool IsApplePay { get; set; }

        public virtual bool ISBinOnus { get; set; }

        public virtual bool VPOSEnabled { get; set; }

        public virtual bool IsMobileSDK { get; set; }

        public virtual bool DomesticRoute { get; set; }

        public virtual bool YallaPay { get; set; }

        public virtual bool IsPayOnDelivery { get; set; }

        public virtual bool IsPayShield { get; set; }

        public virtual bool IsDisputeEnabled { get; set; }

        public virtual bool IsBenefit { get; set; }

        public virtual bool EnableMomoQRGenerator { get; set; }

        /// <summary>
        /// Nullable host reference ids picked for notifications and for points; null when the bank
        /// names none.
        /// </summary>
        public virtual int? HostRefIdForNotification { get; set; }

        public virtual int? HostRefIdForPoints { get; set; }
    }
}
