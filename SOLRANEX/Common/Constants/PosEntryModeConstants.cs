namespace Common.Constants
{
    /// <summary>
    /// First two digits of the ISO 8583 POS entry mode (field 22): how the card was read.
    /// </summary>
    public static class PosEntryModeConstants
    {
        /// <summary>Keyed.</summary>
        public const string PEM01 = "01";
        /// <summary>Magnetic stripe.</summary>
        public const string PEM02 = "02";
        /// <summary>Chip (EMV).</summary>
        public const string PEM05 = "05";
        /// <summary>Contactless.</summary>
        public const string PEM07 = "07";
        /// <summary>Magnetic stripe after a chip failure (fallback).</summary>
        public const string PEM80 = "80";
    }
}
