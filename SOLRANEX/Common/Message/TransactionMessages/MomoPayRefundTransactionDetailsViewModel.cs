using System;

namespace Common.Message.TransactionMessages
{
    /// <summary>
    /// A stage of a MoMo refund as the portal's refund search shows it: the stage's and status's names, the merchant's
    /// and terminal's ids, and the amounts in minor units.
    /// </summary>
    public class MomoPayRefundTransactionDetailsViewModel
    {
        public long Id { get; set; }

        public string Stage { get; set; }

        public string Status { get; set; }

        public string Reason { get; set; }

        /// <summary>
        /// Ids are decimals here, not longs.
        /// </summary>
        public decimal? MerchantId { get; set; }

        public decimal? TerminalId { get; set; }

        public long? TransactionId { get; set; }

        public long? MasterTransactionId { get; set; }

        public DateTime DateTime { get; set; }

        /// <summary>
        /// Always present; the delivery, logistic and commission amounts below are nullable and may
        /// be absent for a stage.
        /// </summary>
        public long TransactionAmount { get; set; }

        public long? TransactionDeliveryAmount { get; set; }

        public long? TransactionLogisticFees { get; set; }

        public long? TransactionCommissionAmount { get; set; }
    }
}
