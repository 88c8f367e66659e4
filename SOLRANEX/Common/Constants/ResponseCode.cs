namespace Common.Constants
{
    /// <summary>
    /// Outcome of a transaction as stored (Transaction.ResponseCode) and as answered to terminals: 0 approved.
    /// </summary>
    public enum ResponseCode
    {
        /// <summary>
        /// Done is 0, and ResponseCodes.TransSuccess takes its value from this member.
        /// </summary>
        Done = 0,
        Faild = 1
    }
}
