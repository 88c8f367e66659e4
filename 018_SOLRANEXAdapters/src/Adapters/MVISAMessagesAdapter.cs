namespace SOLRANEX.Adapters
{
    /// <summary>
    /// Adapter of the MVISA host, which the adapter factory names but whose message mapping is not part of this
    /// program: every conversion answers NotSupportedException from the base, so a transaction routed to MVISA fails cleanly.
    /// </summary>
    public class MVISAMessagesAdapter : ISOMessagesAdapter
    {
    }
}
