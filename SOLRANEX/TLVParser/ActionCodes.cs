namespace SOLRANEX.TLVParser
{
    /// <summary>
    /// MWActionCode returned to the terminal with a card transaction's response.
    /// </summary>
    public enum ActionCodes
    {
        Success = 0,
        /// <summary>
        /// Failed: the terminal shows MWMessage.
        /// </summary>
        Failure = 1,
        /// <summary>
        /// Shares value 1 with Failure, so the value 1 maps back to either name.
        /// </summary>
        PINFORMATFLAG = Failure,
        /// <summary>
        /// The terminal should ask again for the transaction's state.
        /// </summary>
        RefreshTransaction = 2
    }
}
