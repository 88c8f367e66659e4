/*
 * Holds one request to hold a MomoPay refund: the merchant, terminal node, transaction and
 * optional master transaction, the refund amount, and a RefundRequestStatus.
 */
using Common.Constants;

namespace Common.DbPropertyLayer
{
    public class MomoPayHoldRefundRequest
    {
        public virtual long Id { get; set; }

        public virtual long MerchantRefID { get; set; }

        public virtual long TerminalNodeId { get; set; }

        public virtual long? MasterTransactionId { get; set; }

        public virtual long RefundTransactionAmount { get; set; }

        public virtual long TransactionID { get; set; }

        public virtual RefundRequestStatus Status { get; set; }
    }
}
