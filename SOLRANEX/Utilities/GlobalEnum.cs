namespace SOLRANEX.Utilities
{
    /// <summary>
    /// Enums the portal imports with "using static": the status of a bulk dispute file and of its approval, and the UI language.
    /// </summary>
    public static class GlobalEnum
    {
        /// <summary>
        /// All of these enums start at 1, so a default (0) value names no member.
        /// </summary>
        public enum Language
        {
            English = 1,
            Arabic = 2
        }

        public enum BulkDisputeStatus
        {
            Saving = 1,
            Save = 2,
            NotSave = 3,
            Error = 4,
            NotValid = 5
        }

        public enum BulkDisputeApprovedStatus
        {
            Waiting = 1,
            Approved = 2,
            Rejected = 3,
            Queued = 4
        }
    }
}
