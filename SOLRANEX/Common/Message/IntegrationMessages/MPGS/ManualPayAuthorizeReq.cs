/*
 * Models a manual card authorization request as nested objects under one root: terminal, order,
 * transaction, authentication and funding source. Newtonsoft.Json serializes this graph so each
 * property name becomes a JSON key exactly as written.
 */
using Newtonsoft.Json;

namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGSManualAuthReq : ExternalRequestBase
    {
        public mAuthPosTerminal posTerminal { get; set; }
        public string apiOperation { get; set; }
        public mAuthSourceOfFunds sourceOfFunds { get; set; }
        public mAuthOrder order { get; set; }
        public mAuthTransaction transaction { get; set; }
        public MPGSAuthentication authentication { get; set; }

        /// <summary>
        /// Serializes the whole graph with default settings, so properties left unset appear as
        /// JSON null rather than being omitted.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
    public class mAuthPosTerminal
    {
        public string serialNumber { get; set; }
        public string lane { get; set; }
        public string panEntryMode { get; set; }
        public string attended { get; set; }
        public string inputCapability { get; set; }
        public string location { get; set; }
    }

    public class mAuthExpiry
    {
        public string year { get; set; }
        public string month { get; set; }
    }

    /// <summary>
    /// Card details sit at sourceOfFunds.provided.card, so each object along that path must be set
    /// for card data to reach the JSON.
    /// </summary>
    public class mAuthCard
    {
        public string number { get; set; }
        public string sequenceNumber { get; set; }
        public string securityCode { get; set; }
        public mAuthExpiry expiry { get; set; }
        public SourceOfFundsProvidedCardPin pin { get; set; }
    }

    public class mAuthProvided
    {
        public mAuthCard card { get; set; }
    }

    public class mAuthSourceOfFunds
    {
        public string type { get; set; }
        public mAuthProvided provided { get; set; }
    }
}
