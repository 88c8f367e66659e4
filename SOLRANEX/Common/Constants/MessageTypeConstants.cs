namespace Common.Constants
{
    /// <summary>
    /// Message type ids: ISO 8583 MTIs as the terminals send them (strings) and the
    /// message type ids stored with the transactions (ints).
    /// </summary>
    public static class MessageTypeConstants
    {
        /// <summary>
        /// Kept as strings so the leading zero of the four-digit MTI survives.
        /// </summary>
        public const string MT0100 = "0100";
        public const string MT0200 = "0200";
        public const string MT0220 = "0220";
        public const string MT0320 = "0320";
        public const string MT0400 = "0400";
        public const string MT0500 = "0500";
        public const string MT0800 = "0800";
        public const string MT0904 = "0904";
        public const string MT0914 = "0914";
        /// <summary>
        /// The 1xxx codes are the ISO 8583:1993 forms of the 0xxx messages, e.g. 1200 for 0200.
        /// </summary>
        public const string MT1100 = "1100";
        public const string MT1200 = "1200";
        public const string MT1220 = "1220";
        public const string MT1400 = "1400";
        public const string MT1420 = "1420";

        /// <summary>Meeza / e-commerce card transaction.</summary>
        public const int MT100 = 100;
        /// <summary>Card transaction.</summary>
        public const int MT200 = 200;
        /// <summary>Cash transaction.</summary>
        public const int MT300 = 300;
        /// <summary>mVisa P2M.</summary>
        public const int MT600 = 600;
        /// <summary>mVisa P2M refund.</summary>
        public const int MT610 = 610;
        /// <summary>Tahweel (wallet) transaction.</summary>
        public const int MT700 = 700;
    }
}
