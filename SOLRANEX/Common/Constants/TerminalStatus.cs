namespace Common.Constants
{
    /// <summary>
    /// Status of a terminal (Terminal.Status). Spellings of one status are aliases of one value.
    /// </summary>
    public enum TerminalStatus
    {
        Active = 1,
        Inactive = 2,
        Suspended = 3,
        /// <summary>
        /// The upper-case names are aliases: SUSPENDED is 3 and CLOSED is Terminated (4).
        /// </summary>
        SUSPENDED = Suspended,
        Terminated = 4,
        CLOSED = Terminated,

        // Status of one row of a bulk terminal file (BulkTerminalDetails.RecordStatus) as the portal filters it.
        Saving = 11,
        /// <summary>
        /// The bulk-row statuses 11 to 13 do not overlap the terminal statuses 1 to 4.
        /// </summary>
        NotSaved = 12,
        Saved = 13
    }
}
