/*
 * Extends ApprovalBatchDetail with the merchant and terminal of each row, optional net, MDR and
 * consumer amounts, settled, suspect and withdrawal flags, and a TotalCount for search results.
 */
namespace Common.DbPropertyLayer
{
    public class SearchApprovalBatchDetail : ApprovalBatchDetail
    {
        public virtual string MerchantName { get; set; }
        public virtual decimal? MerchantId { get; set; }
        public virtual decimal? TerminalId { get; set; }
        public virtual decimal? NetAmount { get; set; }
        public virtual decimal? MDRCalcValue { get; set; }
        public virtual decimal? ConsumerAmount { get; set; }
        public virtual bool IsSettled { get; set; }
        public virtual bool IsSuspect { get; set; }
        public virtual bool IsWithdrawal { get; set; }
        public virtual int TotalCount { get; set; }
    }
}
