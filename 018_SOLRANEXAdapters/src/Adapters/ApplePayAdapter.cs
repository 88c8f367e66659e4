namespace SOLRANEX.Adapters
{
    /// <summary>
    /// Adapter of the ApplePay host, which the adapter factory names but whose message mapping is not part of this
    /// program: every conversion answers NotSupportedException from the base, so a transaction routed to ApplePay fails cleanly.
    /// </summary>
    public class ApplePayAdapter : HTTPMessagesAdapter
    {
    }
}
