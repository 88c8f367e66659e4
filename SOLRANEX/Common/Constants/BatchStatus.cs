namespace Common.Constants
{
    /// <summary>
    /// State of a terminal's batch for a merchant (TerminalMerchantBatch.Status): TerminalLogin opens the next batch
    /// of one that is closed (0).
    /// </summary>
    public enum BatchStatus
    {
        Open = 1,
        /// <summary>
        /// Closed is 0, the default, and Settled shares it, so a settled batch and a closed one
        /// read alike.
        /// </summary>
        Closed = 0,
        Settled = Closed
    }
}
