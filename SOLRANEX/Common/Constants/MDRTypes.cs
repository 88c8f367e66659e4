namespace Common.Constants
{
    /// <summary>
    /// The channels a bank MDR template has one rule each for (the template rule's ChanelId). The MDR template pages
    /// list them Mpos (3), Pos (1), tomato (2), atfawry (4), and SaveBankMDRTemplate gives channel 4 the retail-stand
    /// rule, 3 the retail one, 1 card-not-present and 2 card-not-present 3-D Secure.
    /// </summary>
    public enum MDRTypes
    {
        /// <summary>
        /// The values are stored channel ids, so renaming is harmless but renumbering breaks saved
        /// template rules.
        /// </summary>
        Pos = 1,
        tomato = 2,
        Mpos = 3,
        atfawry = 4
    }
}
