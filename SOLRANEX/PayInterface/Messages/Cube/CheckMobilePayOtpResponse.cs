using System.Runtime.Serialization;

namespace PayInterface.Messages.Cube
{
    [DataContract]
    public class CheckMobilePayOtpResponse : PayLinkResponseBase
    {
    }
}
