using Common.Constants;

namespace CTMS.Constants
{
    /// <summary>
    /// Values the portal's merchant screens share: the merchant-side user types (UserProfile.UserType) and the terms and
    /// conditions a merchant gets when neither it nor its aggregator has its own.
    /// </summary>
    public static class GenericConstants
    {
        /// <summary>
        /// nameof gives the SystemUserType member's name, e.g. "Merchant", so renaming that member
        /// changes the role string compared with UserType.
        /// </summary>
        public const string MerchantUserRole = nameof(SystemUserType.Merchant);
        public const string MerchantAggregatorUserRole = nameof(SystemUserType.AggregatorMerchantAdmin);
        public const string AccountAggregatorUserRole = nameof(SystemUserType.AggregatorAccountAdmin);

        /// <summary>
        /// Stored HTML-encoded. Rendered as is, the page shows the literal &lt;p&gt; tags; decoded,
        /// it gives two paragraphs.
        /// </summary>
        public const string DefaultMerchantTermsAndConditions =
            "&lt;p&gt;By completing this payment you authorize the merchant to charge the amount shown to your card or account.&lt;/p&gt;" +
            "&lt;p&gt;Refunds and cancellations follow the merchant&#39;s policy. Keep the receipt of this payment as its proof.&lt;/p&gt;";
    }
}
