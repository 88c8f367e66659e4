namespace Common.Constants
{
    /// <summary>
    /// MWActionCode of a Cube answer that carries a warning (the operation ran but the service it reached failed);
    /// 0 and 1 are SOLRANEXResultType's Succeeded and Failed.
    /// </summary>
    public enum SOLRANEXResult
    {
        /// <summary>
        /// This continues SOLRANEXResultType's 0 and 1, so the values must stay apart.
        /// </summary>
        SuccessWithWarning = 2
    }
}
