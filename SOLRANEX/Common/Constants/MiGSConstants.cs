namespace Common.Constants
{
    /// <summary>
    /// Constants shared by the card gateways (MiGS first): the action code of an approved transaction and defaults.
    /// </summary>
    public static class MiGSConstants
    {
        /// <summary>Action (response) code of an approved transaction.</summary>
        public const string SuccessActionCode = "00";

        /// <summary>Card sequence number sent when the card gave none.</summary>
        public const string CardSeqNumDefault = "000";

        /// <summary>Message type and processing code of a refund.</summary>
        public const string MTID = MessageTypeConstants.MT0200;
        /// <summary>
        /// Aliases PC200000, so editing that constant changes the refund processing code too.
        /// </summary>
        public const string refundPC = ProcessingCodeConstants.PC200000;
    }
}
