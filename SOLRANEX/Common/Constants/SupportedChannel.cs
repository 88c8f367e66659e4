namespace Common.Constants
{
    /// <summary>
    /// The channel a lookup is asked from (FetchLookupReq.SupportChannel).
    /// </summary>
    public enum SupportedChannel
    {
        /// <summary>
        /// Portal is 1, and the default value 0 names no member.
        /// </summary>
        Portal = 1
    }
}
