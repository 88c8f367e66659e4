/*
 * Tracks one MomoPay transaction for settlement after delivery: its merchant, terminal node and
 * master transaction, the amount split into delivery, commission, logistic fees and discount
 * amounts, each with an optional original id of its own, and settled and refund flags.
 * DeliveryAmount and CommissionAmount are required, while LogisticFeesAmount and DiscountAmount
 * are nullable; ServiceName and a lower-case source field complete the row.
 */
namespace Common.DbPropertyLayer
{
    public class MomoPaySettelmentAfterDelivery
    {
        public virtual long Id { get; set; }

        public virtual long? OriginalId { get; set; }

        public virtual long? TransactionId { get; set; }

        public virtual long MasterTransactionId { get; set; }

        public virtual int MerchantRefId { get; set; }

        public virtual long TerminalNodeId { get; set; }

        public virtual long Amount { get; set; }

        public virtual long DeliveryAmount { get; set; }

        public virtual bool IsSettled { get; set; }

        public virtual bool IsRefund { get; set; }

        public virtual long? DeliveryOriginalId { get; set; }

        public virtual long? CommissionOriginalId { get; set; }

        public virtual long CommissionAmount { get; set; }

        public virtual long? LogisticFeesOriginalId { get; set; }

        public virtual long? LogisticFeesAmount { get; set; }

        public virtual long? DiscountOriginalId { get; set; }

        public virtual long? DiscountAmount { get; set; }

        public virtual int? source { get; set; }

        public virtual string ServiceName { get; set; }
    }
}
