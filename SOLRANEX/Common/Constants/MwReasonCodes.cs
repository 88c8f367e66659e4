namespace Common.Constants
{
    /// <summary>
    /// Reason code sent as the MWActionCode of a POS response the Cube could not serve.
    /// </summary>
    public enum MwReasonCodes
    {
        Success = 0,
        /// <summary>
        /// 1 matches MwMessageActionCodeEnum.ErrorMessage in the same field.
        /// </summary>
        InvalidRequest = 1
    }
}
