namespace Common.Constants
{
    /// <summary>
    /// How a merchant's wallet account is identified (WalletAccount.IdentificationType).
    /// </summary>
    public enum WalletAccountType
    {
        /// <summary>
        /// This is the only identification type; the default 0 names none.
        /// </summary>
        PhoneNumber = 1
    }
}
