namespace Common.Constants
{
    /// <summary>
    /// Application settings keys of the platform.
    /// </summary>
    public static class SOLRANEXConstants
    {
        /// <summary>appSettings key: "true" when reads go to the replicated (Cube2Batch) database.</summary>
        public const string IsReplication = "IsReplication";
    }
}
