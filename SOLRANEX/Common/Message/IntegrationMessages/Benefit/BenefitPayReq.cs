/*
 * A single flat set of string properties for a Benefit payment exchange. It holds the request
 * inputs, a paymentId/trandata pair and the result fields, all on one ExternalRequestBase type.
 */
namespace Common.Message.IntegrationMessages.Benefit
{
    public class BenefitPayReq : ExternalRequestBase
    {
        /// <summary>
        /// Every value is a string, including amt, expYear and expMonth, so the caller must apply
        /// any number or date formatting before setting it.
        /// </summary>
        public string amt { get; set; }
        public string action { get; set; }
        public string password { get; set; }
        public string id { get; set; }
        public string resourceKey { get; set; }
        public string currencycode { get; set; }
        public string trackId { get; set; }
        public string udf1 { get; set; }
        public string udf2 { get; set; }
        public string udf3 { get; set; }
        public string udf4 { get; set; }
        public string udf5 { get; set; }
        public string expYear { get; set; }
        public string expMonth { get; set; }
        public string member { get; set; }
        public string cardNo { get; set; }
        public string cardType { get; set; }
        public string paymentData { get; set; }
        public string paymentMethod { get; set; }
        public string transactionIdentifier { get; set; }
        public string responseURL { get; set; }
        public string errorURL { get; set; }

        /// <summary>
        /// trandata also appears on BenefitPayFinalReq, where it is paired with id rather than
        /// paymentId.
        /// </summary>
        public string paymentId { get; set; }
        public string trandata { get; set; }

        /// <summary>
        /// The result fields sit on the request type itself, so one instance can hold both what was
        /// sent and what came back. BenefitPayRes does not repeat them.
        /// </summary>
        public string result { get; set;}
        public string authRespCode { get; set;}
        public string response { get; set;}
        public string transId { get; set;}
        public string authCode { get; set;}
        public string date { get; set;}
        public string errorCode { get; set;}
        public string errorText { get; set;}
        
    }
}
