using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>The Apple Pay merchant session of the request's merchant (Cube action ApplePayStartSession).</summary>
    [DataContract]
    public class ApplePayStartSessionReq : PayLinkRequestBase
    {
    }
}
