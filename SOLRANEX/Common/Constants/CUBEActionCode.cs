namespace Common.Constants
{
    /// <summary>
    /// MWActionCode of a POS response: whether the Cube served the request (0) or failed it (1).
    /// </summary>
    public enum CUBEActionCode
    {
        /// <summary>
        /// Same numbers as ActionCodeEnum's Successful (0) and Error (1).
        /// </summary>
        Succeeded = 0,
        Failed = 1
    }
}
