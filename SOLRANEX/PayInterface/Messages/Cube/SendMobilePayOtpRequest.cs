/*
 * Requests an OTP for a POID and mobile number, with merchant name, an int Currency and a decimal
 * Amount of its own, separate from the base class's text Amount and Currency.
 */
using System.Runtime.Serialization;
using PayInterface.Messages.Cube.Base;

namespace PayInterface.Messages.Cube
{
    [DataContract]
    public class SendMobilePayOtpRequest : PayLinkRequestBase
    {
        [DataMember]
        public string POID { get; set; }

        [DataMember]
        public string MobileNumber { get; set; }

        [DataMember]
        public string MerchantName { get; set; }

        [DataMember]
        public int Currency { get; set; }

        [DataMember]
        public decimal Amount { get; set; }
    }
}
