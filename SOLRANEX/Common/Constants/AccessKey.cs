namespace Common.Constants
{
    /// <summary>
    /// Access keys of the services of a bank's notification host (SharedReq.AccessKey).
    /// </summary>
    public static class AccessKey
    {
        /// <summary>
        /// The key is sent as this exact text; a different text names another service.
        /// </summary>
        public const string SMS = "SMS";
    }
}
