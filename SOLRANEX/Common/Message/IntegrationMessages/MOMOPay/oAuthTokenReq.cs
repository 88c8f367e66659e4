/*
 * Grant type and request id fields, with Auth_req_id matching auth_req_id in BC_AuthorizeRes.
 */
namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class oAuthTokenReq : SharedReq
    {
        public string Grant_type { get; set; }
        public string Auth_req_id { get; set; }
    }
}
