/*
 * Request to send a one-time password to a mobile number for a payment, with merchant name, amount
 * and currency code.
 */
using System.Web;


namespace INVCHost.Messages
{
    public class SendOTPServiceInqReq:ServiceBaseRequest
    {

        public string POID { get; set; }
        public string MobileNumber { get; set; }
        public string MerchantName { get; set; }
        public int Currency { get; set; }
        public decimal Amount { get; set; }
    }
}
