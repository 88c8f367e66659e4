namespace Common.Constants
{
    /// <summary>
    /// Constants of the Samsung Pay web checkout integration.
    /// </summary>
    public static class SamsungConstants
    {
        /// <summary>The Samsung Pay call a Cube transaction is sent as.</summary>
        public enum TrasnactionType
        {
            /// <summary>
            /// Purchase, with value 1, is the only call type declared here.
            /// </summary>
            Purchase = 1
        }

        /// <summary>Payment protocol asked of Samsung Pay (3-D Secure cryptogram) and its version.</summary>
        public const string ProtocolType = "PROTOCOL_3DS";
        /// <summary>
        /// The version is kept as text, to be sent alongside ProtocolType.
        /// </summary>
        public const string ProtocolVersion = "80";
    }
}
