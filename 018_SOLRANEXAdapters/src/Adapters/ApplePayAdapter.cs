namespace SOLRANEX.Adapters
{
    /// <summary>
    /// Adapter of the Apple Pay host: the card (device account number and expiry) that the wallet gives is paid through
    /// the card gateway API of MPGS (the merchant's gateway account on the Apple Pay host).
    /// </summary>
    public class ApplePayAdapter : MPGSMessagesAdapter
    {
    }
}
