namespace Common.Constants
{
    /// <summary>
    /// Category of a fee (Fees.Type): the fees pages ask for 0 (transaction fees) and 1 (subscription fees).
    /// </summary>
    public enum FeesType
    {
        /// <summary>
        /// Zero-based, so TransactionFee is also the default value of a FeesType.
        /// </summary>
        TransactionFee = 0,
        SMS = 1
    }
}
