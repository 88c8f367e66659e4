/*
 * Reply to an OTP send request. Id is a public field, not a property.
 */
using System.Web;

namespace INVCHost.Messages
{
    public class SendOTPServiceInqRes : ServiceBaseResponse
    {
        public long Id;
    }
}
