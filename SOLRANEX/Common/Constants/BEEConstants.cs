namespace Common.Constants
{
    /// <summary>
    /// Constants of the BEE (bill payment) server.
    /// </summary>
    public static class BEEConstants
    {
        /// <summary>HostID of the BEE server's host record.</summary>
        public const int BEESHostID = 50;
    }
}
