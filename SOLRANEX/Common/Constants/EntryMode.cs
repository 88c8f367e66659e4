namespace Common.Constants
{
    /// <summary>
    /// How the card data of a POS transaction was read (from the first digits of the POS entry mode).
    /// </summary>
    public enum EntryMode
    {
        /// <summary>
        /// A value outside 1, 2, 5 and 7 casts to no named member.
        /// </summary>
        Manual = 1,
        Banda = 2,
        EMV = 5,
        Contactless = 7
    }
}
