/*
 * Logs one MomoPay refund step for a merchant's terminal node: the stage, an optional status and
 * reason, the transaction and master transaction ids, the time, and the amount with optional
 * delivery, logistic fees and commission parts.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class MomoPayRefundTxnDetails
    {
        public virtual long Id { get; set; }

        /// <summary>
        /// Stage is required while Status is nullable, so a row can carry a stage with no status.
        /// </summary>
        public virtual int Stage { get; set; }

        public virtual int? Status { get; set; }

        public virtual string Reason { get; set; }

        public virtual long MerchantRefId { get; set; }

        public virtual long TerminalNodeId { get; set; }

        public virtual long? TransactionId { get; set; }

        public virtual long? MasterTransactionId { get; set; }

        public virtual DateTime DateTime { get; set; }

        public virtual long TransactionAmount { get; set; }

        public virtual long? TransactionDeliveryAmount { get; set; }

        public virtual long? TransactionLogisticFees { get; set; }

        public virtual long? TransactionCommissionAmount { get; set; }

        /// <summary>The merchant's and terminal's ids and the count of the search's rows (solranex_SelectAllMomoPayRefundTxnDetails).</summary>
        public virtual decimal? MerchantId { get; set; }

        public virtual decimal? TerminalId { get; set; }

        public virtual int TotalCount { get; set; }
    }
}
