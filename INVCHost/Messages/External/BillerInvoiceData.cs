/*
 * One invoice returned by a biller: number, amount and currency.
 */
namespace INVCHost.Messages.External
{
    public class BillerInvoiceData
    {
        public string InvoiceNo { get; set; }
        public decimal Amount { get; set; }
        public string Currency { get; set; }
    }
}
