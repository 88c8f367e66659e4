/*
 * Tracks one MomoPay transfer after delivery for a transaction: when it was made, its status as a
 * MomoPayTransferAfterDeliveryStatusEum, the callback URL, currency, merchant and bank, and the
 * settlement result. The net amount and the refunded amount, delivery, logistic fees, commission
 * and discount are required longs, so they read 0 when unset.
 */
using System;
using Common.Constants;

namespace Common.DbPropertyLayer
{
    public class MomoPayTransferAfterDeliveryStatus
    {
        public virtual long Id { get; set; }

        public virtual long TransactionId { get; set; }

        public virtual DateTime TransferDateTime { get; set; }

        public virtual MomoPayTransferAfterDeliveryStatusEum Status { get; set; }

        public virtual string CallBackRequestURL { get; set; }

        public virtual int CurrencyId { get; set; }

        public virtual long? MerchantRefId { get; set; }

        public virtual long BankId { get; set; }

        public virtual bool IsSettled { get; set; }

        public virtual long NetAmount { get; set; }

        public virtual long RefundAmount { get; set; }

        public virtual long RefundDeliveryAmount { get; set; }

        /// <summary>
        /// SettelmentDateTime and SettlementTransactionId are null while unset.
        /// </summary>
        public virtual DateTime? SettelmentDateTime { get; set; }

        public virtual int? HoldReason { get; set; }

        public virtual long? SettlementTransactionId { get; set; }

        public virtual Guid? HoldRequestRefId { get; set; }

        public virtual long RefundedLogisticFees { get; set; }

        public virtual int? RetryId { get; set; }

        public virtual int? Source { get; set; }

        public virtual long RefundedCommissionAmount { get; set; }

        public virtual long RefundedDiscountAmount { get; set; }
    }
}
