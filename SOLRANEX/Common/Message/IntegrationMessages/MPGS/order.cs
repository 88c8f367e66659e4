/*
 * The order inside MPGSRes. Unlike OrderMagneticRes, all amounts and creationTime are strings, so
 * deserializing does no number or date parsing.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class order
    {
        public string amount { get; set; }
        public chargeback chargeback { get; set; }
        public string creationTime { get; set; }
        public string currency { get; set; }
        public string id { get; set; }
        public string status { get; set; }
        public string totalAuthorizedAmount { get; set; }
        public string totalCapturedAmount { get; set; }
        public string totalRefundedAmount { get; set; }
    }
}
