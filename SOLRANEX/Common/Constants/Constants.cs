namespace Common.Constants
{
    /// <summary>
    /// First argument of the DataAccessDapper calls of the inventory helpers: true for reads, false for writes.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Both are const, so callers get the literal compiled in.
        /// </summary>
        public const bool isStoreProcedure = true;
        public const bool isNotStoreProcedure = false;
    }
}
