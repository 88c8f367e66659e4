using System.Runtime.Serialization;

namespace PayInterface.Messages.Cube
{
    /// <summary>Status is "1" when Benefit took the payment (Result: the payment page to open); else Error and ErrorText.</summary>
    [DataContract]
    public class DorreNoBenefitRes : PayLinkResponseBase
    {
        [DataMember]
        public string Status { get; set; }

        [DataMember]
        public string Result { get; set; }

        [DataMember]
        public string Error { get; set; }

        [DataMember]
        public string ErrorText { get; set; }
    }
}
