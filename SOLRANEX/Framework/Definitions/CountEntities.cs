namespace Framework.Definitions
{
    /// <summary>
    /// What the count procedure counts (its @QueryIdentifier).
    /// </summary>
    public enum CountEntities
    {
        Merchant = 1,
        /// <summary>
        /// Merchants is an alias of Merchant, so both send identifier 1.
        /// </summary>
        Merchants = Merchant,
        Terminal = 2,
        mVisa = 3,
        mVisaTerminalsPrimary = 4
    }
}
