namespace Common.Constants
{
    /// <summary>
    /// State of a terminal's batch for a merchant (TerminalMerchantBatch.Status).
    /// </summary>
    public enum BatchStatus
    {
        Open = 1,
        Closed = 2,
        Settled = 3
    }
}
