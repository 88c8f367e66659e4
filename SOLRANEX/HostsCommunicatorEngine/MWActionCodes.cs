namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// MWActionCode answered to a terminal: served, failed (show MWMessage), or ask again for the state.
    /// </summary>
    public enum MWActionCodes
    {
        Success = 0,
        Failure = 1,
        /// <summary>
        /// Not final: the terminal asks again for the transaction's state.
        /// </summary>
        RefreshTransaction = 2
    }
}
