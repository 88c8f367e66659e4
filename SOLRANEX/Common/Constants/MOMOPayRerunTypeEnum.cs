namespace Common.Constants
{
    /// <summary>
    /// Seconds after which a MoMo status check runs again: soon when the host's status is checked by hand
    /// (ManualCheckStatus), later when the MoMo transaction is not complete yet.
    /// </summary>
    public enum MOMOPayRerunTypeEnum
    {
        /// <summary>
        /// The values are seconds: 30 is half a minute, 300 is five minutes.
        /// </summary>
        ManualCheckStatus = 30,
        IncompleteTransactionStatus = 300
    }
}
