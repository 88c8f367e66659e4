/*
 * Builds the object tree for an MPGS EMV authorization request. It holds the order amount, the
 * transaction source, the card data with emvRequest under sourceOfFunds.provided.card, and the POS
 * terminal details with an address. ToString serializes the whole tree with Newtonsoft, so the
 * property names, lowercase as declared, become the JSON keys.
 */
using Newtonsoft.Json;

namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGSEMVAuthReq : ExternalRequestBase
    {
        public string apiOperation { get; set; }
        public authOrder order { get; set; }
        public authTransaction transaction { get; set; }
        public authSourceOfFund sourceOfFunds { get; set; }
        public authPosTerminal posTerminal { get; set; }

        /// <summary>
        /// Serializes this instance and every nested object reachable from it in one call.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class authOrder
    {
        /// <summary>
        /// amount is a string here, unlike the decimal amounts in the refund types, so it is
        /// written as a JSON string exactly as set.
        /// </summary>
        public string amount { get; set; }
        public string currency { get; set; }
    }

    public class authCard
    {
        public string number { get; set; }
        public authExpiry expiry { get; set; }
        /// <summary>
        /// The lowercase emvRequest type is a different type from the EmvRequest used by
        /// CardEmvCaptureReq, because C# type names are case-sensitive.
        /// </summary>
        public emvRequest emvRequest { get; set; }
    }

    /// <summary>
    /// Wraps the card so that the JSON nests it as sourceOfFunds.provided.card.
    /// </summary>
    public class authProvided
    {
        public authCard card { get; set; }
    }

    public class authSourceOfFund
    {
        public string type { get; set; }
        public authProvided provided { get; set; }
    }

    public class authAddress
    {
        public string country { get; set; }
        public string city { get; set; }
    }

    public class authTransaction
    {
        public string source { get; set; }
        public string frequency { get; set; }
    }

    public class authExpiry
    {
        public string month { get; set; }
        public string year { get; set; }
    }

    /// <summary>
    /// Matches PosTerminalEmvCaptureReq, except that it has no authorizationMethod and uses
    /// authAddress instead of Address.
    /// </summary>
    public class authPosTerminal
    {
        public string inputCapability { get; set; }
        public string panEntryMode { get; set; }
        public string location { get; set; }
        public string lane { get; set; }
        public string attended { get; set; }
        public string serialNumber { get; set; }
        public string onlineReasonCode { get; set; }
        public string cardPresenceCapability { get; set; }
        public authAddress address { get; set; }
    }
}
