/*
 * Carries the fields of one gateway SMS submission. SecureHash is computed from the others and the
 * secret key.
 */
using System.Security.Cryptography;

namespace INVCHost.Manager
{
    public class VodafoneSmsReq
    {
        public string AccountId { get; set; }
        public string Password { get; set; }
        public string SecureHash { get; set; }
        public string SenderName { get; set; }
        public string ReceiverMSISDN { get; set; }
        public string SMSText { get; set; }
    }
}
