namespace SOLRANEX.Adapters
{
    /// <summary>
    /// Adapter of the MiGS host, the card gateway that a failed purchase of a MiGS-enabled host is sent on to: it is
    /// spoken to through the gateway API of its successor MPGS (the merchant's gateway account on the MiGS host).
    /// </summary>
    public class MiGSMessagesAdapter : MPGSMessagesAdapter
    {
    }
}
