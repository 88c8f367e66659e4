/*
 * Transaction data inside MPGSRes: id, type, source, terminal, receipt and authorization code. Its
 * amount is a string, unlike the decimal amounts of TransactionRefund.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGStransaction
    {
        public string amount { get; set; }
        public string authorizationCode { get; set; }
        public string currency { get; set; }
        public string id { get; set; }
        public string receipt { get; set; }
        public string source { get; set; }
        public string terminal { get; set; }
        public string type { get; set; }
    }
}
