/*
 * One flat request for the MOMOPay calls. It mixes payment amount and currency, party data,
 * messages and references with the login_hint, scope and grant fields that the snake_case request
 * types hold separately.
 */
using Common.Constants;

namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class MOMOPayInternalReq : ExternalRequestBase
    {
        /// <summary>
        /// A string, so number formatting and currency precision are left to the caller.
        /// </summary>
        public string Amount { get; set; }
        public string Currency { get; set; }
        public MOMOPayConstants.PartyIdTypeEnum PartyTypeId { get; set; }
        public string PartyId { get; set; }
        public string payerMessage { get; set; }
        public string payeeNote { get; set; }        
        public string TransactionReferenceId { get; set; }
        public string ExternalId { get; set; }
        public string Login_hint { get; set; }
        public string Scope { get; set; }
        public string Access_type { get; set; }
        public string Grant_type { get; set; }
        public string Auth_req_id { get; set; }
    }
}
