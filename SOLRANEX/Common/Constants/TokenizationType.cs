namespace Common.Constants
{
    /// <summary>
    /// How a tokenization account keeps cards (TokenizationAccount.TokenizationType).
    /// </summary>
    public enum TokenizationType
    {
        /// <summary>
        /// 0 means no tokenization and is the enum's default value.
        /// </summary>
        NoneTokenization = 0,
        InternalTokn = 1,
        GroupTokn = 2,
        MIGS = 3,
        WithCardHolderName = 4,
        WithoutCardHolderName = 5
    }
}
