namespace Common.Constants
{
    /// <summary>
    /// Names and configuration keys of the mVisa channel.
    /// </summary>
    public static class mVisaConstants
    {
        public const string mVisa = "mVisa";
        /// <summary>
        /// The name contains a space and must be compared exactly.
        /// </summary>
        public const string mVisaBin = "mVisa BIN";
        /// <summary>
        /// These are settings keys whose values give the P2M mVisa TCP listener's IP and port.
        /// </summary>
        public const string P2MmVisaTcpListenerIP = "P2MmVisaTcpListenerIP";
        public const string P2MmVisaTcpListenerPort = "P2MmVisaTcpListenerPort";
    }
}
