namespace Framework.Definitions
{
    /// <summary>
    /// Row returned by the count procedure.
    /// </summary>
    public class EntityCount
    {
        /// <summary>
        /// This is the single value read from the count procedure's row.
        /// </summary>
        public int Count { get; set; }
    }
}
