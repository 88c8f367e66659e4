/*
 * Nested card data read from an MPGS response. The source of funds holds provided, which holds a
 * card, which in turn holds the expiry and EMV data.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGResCard
    {
        public string brand { get; set; }
        public MPGResExpiry expiry { get; set; }
        public EmvRequest emvRequest { get; set; }
        public EmvResponse emvResponse { get; set; }
        public string fundingMethod { get; set; }
        public string number { get; set; }
        public string scheme { get; set; }
        public string issuer { get; set; }
        public string sequenceNumber { get; set; }
        /// <summary>
        /// The only non-string scalar on the card; all the other card fields are strings or nested
        /// objects.
        /// </summary>
        public bool trackDataProvided { get; set; }
        public string storedOnFile { get; set; }
    }

    public class MPGResProvided
    {
        public MPGResCard card { get; set; }
    }
    public class MPGResSourceOfFunds
    {
        public MPGResProvided provided { get; set; }
        public string type { get; set; }
    }

    public class MPGResExpiry
    {
        /// <summary>
        /// Month and year stay strings, so any leading zeros are kept as sent.
        /// </summary>
        public string month { get; set; }
        public string year { get; set; }
    }
}
