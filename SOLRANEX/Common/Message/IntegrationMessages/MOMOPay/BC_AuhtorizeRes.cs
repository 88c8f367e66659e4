/*
 * Interval and expiry stay strings, so callers must parse them before using them as numbers.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class BC_AuthorizeRes : MOMOPayExternalRes
    {
        public string auth_req_id { get; set; }
        public string interval { get; set; }
        public string expires_in { get; set; }
    }
}
