/*
 * Request for a merchant's name, bank logo, terminal public key and payment method, optionally
 * narrowed by a payment method. The request's method is nullable but the reply's is not, so a
 * reply always carries a method value, which is the enum default if none was set.
 */
using Common.Constants;

namespace INVCHost.Messages
{
    public class FetchMerchantDetailsWithPaymentReq : ServiceBaseRequest
    {
        public long TerminalId { get; set; }
        public decimal MerchantId { get; set; }
        public InvoiceHostPaymentMethod? PaymentMethod { get; set; }
    }

    public class FetchMerchantDetailsWithPaymentRes : ServiceBaseResponse
    {
        public InvoiceHostPaymentMethod PaymentMethod { get; set; }
        public string MerchantName { get; set; }
        public string TerminalPublicKey { get; set; }

        public string MerchantBankLogo { get; set; }
    }
}
