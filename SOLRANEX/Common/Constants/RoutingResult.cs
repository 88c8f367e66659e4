namespace Common.Constants
{
    /// <summary>
    /// Outcome of routing a transaction to a host: Failure when the host could not be reached (the Cube then tries the next host).
    /// </summary>
    public enum RoutingResult
    {
        None = 0,
        Success = 1,
        Failure = 2,
        /// <summary>
        /// Failed is an alias of Failure (2), not a separate outcome.
        /// </summary>
        Failed = Failure
    }
}
