/*
 * Extends MerchantRequestMessage with a total count carried on each row.
 */
namespace Common.DbPropertyLayer
{
    public class SearchSupportTicketMessage : MerchantRequestMessage
    {
        public virtual int TotalCount { get; set; }
    }
}
