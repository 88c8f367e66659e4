/*
 * Request carrying an OTP together with a mobile number, a POID and an id. The response has only
 * the base response fields.
 */
namespace INVCHost.Messages
{
    public class CheckOTPServiceInqReq : ServiceBaseRequest
    {
        public string POID { get; set; }
        public string MobileNumber { get; set; }
        public string OTP { get; set; }
        public long Id { get; set; }
    }

    public class CheckOTPServiceInqRes : ServiceBaseResponse
    {

    }

}
