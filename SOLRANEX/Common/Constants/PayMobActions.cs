namespace Common.Constants
{
    /// <summary>
    /// Services of the PayMob API the Cube calls, as paths under the PayMob service address.
    /// </summary>
    public static class PayMobActions
    {
        /// <summary>
        /// No leading slash, because these are paths relative to the service address.
        /// </summary>
        public const string InquireLatest = "transactions/inquire-latest";
        public const string TransactionInquiry = "transactions/inquiry";
        public const string LatestOrderInquiry = "orders/inquire-latest";
        public const string OrderInquiry = "orders/inquiry";
        public const string RequestToPay = "orders/request-to-pay";
    }
}
