/*
 * Request for a merchant dashboard, and the reply with paid and unpaid amounts and counts plus an
 * overall invoice count. The terminal and merchant ids are typed as decimal in this request.
 */
namespace INVCHost.Messages
{
    public class FetchMerchantDashboardReq : ServiceBaseRequest
    {
        public decimal TerminalId { get; set; }
        public decimal MerchantId { get; set; }
    }

    public class FetchMerchantDashboardRes : ServiceBaseResponse
    {
        public decimal TotalAmountPaid { get; set; }
        public decimal TotalAmountNotPaid { get; set; }
        public int TotalCountNotPaid { get; set; }
        public int TotalCountPaid { get; set; }
        public int TotalCountInvoices { get; set; }

    }
}
