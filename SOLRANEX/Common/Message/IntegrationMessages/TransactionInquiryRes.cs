/*
 * Mirrors PayMob's answer to a transaction inquiry by reference number. Besides the inherited
 * message, it carries the order and profile ids, the approval code, and the void and refund state.
 */
namespace Common.Message.IntegrationMessages
{
    /// <summary>
    /// PayMob transaction of a reference number.
    /// </summary>
    public class TransactionInquiryRes : PayMobResponseBase
    {
        public long id { get; set; }

        public long amount_cents { get; set; }

        public bool success { get; set; }

        public string created_at { get; set; }

        public string currency { get; set; }

        /// <summary>
        /// is_void, is_refund and refunded_amount_cents together describe whether the transaction
        /// was voided or refunded, and by how much.
        /// </summary>
        public bool is_void { get; set; }

        public bool is_refund { get; set; }

        public long refunded_amount_cents { get; set; }

        public long order_id { get; set; }

        public long profile_id { get; set; }

        public string reference_number { get; set; }

        public string wallet_notification { get; set; }

        public string approval_code { get; set; }
    }
}
