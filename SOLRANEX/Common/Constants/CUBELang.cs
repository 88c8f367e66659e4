namespace Common.Constants
{
    /// <summary>
    /// Language of a Cube request (the texts answered to the terminal or the web). Several spellings of one language are aliases.
    /// </summary>
    public enum CUBELang
    {
        EN = 0,
        /// <summary>
        /// Aliases share a value, and which name ToString gives for a shared value is not defined.
        /// </summary>
        En = EN,
        en = EN,
        ENG = EN,
        English = EN,

        AR = 1,
        ar = AR,
        ARB = AR,
        Arabic = AR,

        FA = 2,
        fa = FA,
        Farsi = FA,
        Persian = FA
    }
}
