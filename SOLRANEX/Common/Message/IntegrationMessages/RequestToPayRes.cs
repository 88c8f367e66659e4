namespace Common.Message.IntegrationMessages
{
    /// <summary>
    /// The order PayMob created for the request to pay.
    /// </summary>
    public class RequestToPayRes : PayMobResponseBase
    {
        /// <summary>
        /// A long here, while OrderInquiryReq sends order_id as a string.
        /// </summary>
        public long id { get; set; }

        public long amount_cents { get; set; }

        public string created_at { get; set; }

        public string currency { get; set; }

        public string wallet_notification { get; set; }

        public string merchant_order_id { get; set; }

        /// <summary>
        /// Both amounts are whole cents, so a fully paid 100.00 order shows 10000 in each.
        /// </summary>
        public long paid_amount_cents { get; set; }
    }
}
