namespace Common.Constants
{
    /// <summary>
    /// Outcome of a transaction as stored in Transaction.ResponseCode (the same values as ResponseCode).
    /// </summary>
    public enum ResponseCodes
    {
        /// <summary>
        /// This is tied to ResponseCode.Done, so both enums keep 0 as the success value.
        /// </summary>
        TransSuccess = ResponseCode.Done
    }
}
