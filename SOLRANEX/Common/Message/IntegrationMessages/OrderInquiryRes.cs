/*
 * The snake_case property names match the PayMob order JSON fields, so they bind without
 * attributes.
 */
namespace Common.Message.IntegrationMessages
{
    /// <summary>
    /// PayMob order of an order id.
    /// </summary>
    public class OrderInquiryRes : PayMobResponseBase
    {
        public long id { get; set; }

        public long amount_cents { get; set; }

        public string created_at { get; set; }

        public string currency { get; set; }

        public string wallet_notification { get; set; }

        public string merchant_order_id { get; set; }

        /// <summary>
        /// Kept separate from amount_cents, and nothing here relates the two.
        /// </summary>
        public long paid_amount_cents { get; set; }
    }
}
