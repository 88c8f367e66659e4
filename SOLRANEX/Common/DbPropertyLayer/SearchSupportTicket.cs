/*
 * Extends MerchantRequest with a bank id, an optional branch id and a total count.
 */
namespace Common.DbPropertyLayer
{
    public class SearchSupportTicket : MerchantRequest
    {
        public virtual long BankId { get; set; }
        public virtual long? MerchantBranchId { get; set; }
        public virtual int TotalCount { get; set; }
    }
}
