/*
 * The property names match Apple Pay's merchant session object as written, so it maps to and from
 * that JSON without renaming.
 */
namespace PayInterface.Models
{
    /// <summary>The Apple Pay merchant session handed to the payer's browser.</summary>
    public class merchantSession
    {
        /// <summary>
        /// Both times are longs counted from the epoch.
        /// </summary>
        public long epochTimestamp { get; set; }
        public long expiresAt { get; set; }
        public string merchantSessionIdentifier { get; set; }
        public string nonce { get; set; }
        public string merchantIdentifier { get; set; }
        public string domainName { get; set; }
        public string displayName { get; set; }
        public string signature { get; set; }
        public string operationalAnalyticsIdentifier { get; set; }
        public int retries { get; set; }
    }
}
