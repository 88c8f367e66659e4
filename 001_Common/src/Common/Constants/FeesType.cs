namespace Common.Constants
{
    /// <summary>
    /// Category of a fee (Fees.Type).
    /// </summary>
    public enum FeesType
    {
        TransactionFee = 1,
        SMS = 2
    }
}
