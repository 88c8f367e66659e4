/*
 * Request body for an MPGS EMV capture. It holds the transaction currency, amount, source and
 * authorizationCode, the card number and expiry with EMV data under sourceOfFunds.provided.card,
 * and the POS terminal details. ToString serializes the tree with Newtonsoft, so JsonProperty
 * names replace the C# names in the output.
 */
using Newtonsoft.Json;

namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGSEmvCaptureReq : ExternalRequestBase
    {
        public string apiOperation { get; set; }
        public TransactionEmvCaptureReq transaction { get; set; }
        public SourceOfFundsEmvCaptureReq sourceOfFunds { get; set; }
        public PosTerminalEmvCaptureReq posTerminal { get; set; }

        public override string ToString()
        {
			return JsonConvert.SerializeObject(this);
        }
    }

    public class TransactionEmvCaptureReq
    {
        /// <summary>
        /// amount is a string, so it is serialized as a JSON string with whatever formatting the
        /// caller gave it.
        /// </summary>
        public string currency { get; set; }
        public string amount { get; set; }
        public string source { get; set; }
        public string authorizationCode { get; set; }
    }

    /// <summary>
    /// Each property is written under the tag code given in its JsonProperty attribute, because
    /// codes such as 82 or 9F02 are not legal C# identifiers. The Emv prefix exists only on the C#
    /// side and never appears in the JSON.
    /// </summary>
    public class EmvRequestEmvCaptureReq
    {
        [JsonProperty("82")]
        public string Emv82 { get; set; }

        [JsonProperty("95")]
        public string Emv95 { get; set; }

        [JsonProperty("9F02")]
        public string Emv9F02 { get; set; }

        [JsonProperty("9A")]
        public string Emv9A { get; set; }

        [JsonProperty("5F2A")]
        public string Emv5F2A { get; set; }

        [JsonProperty("9F1A")]
        public string Emv9F1A { get; set; }

        [JsonProperty("9F10")]
        public string Emv9F10 { get; set; }

        [JsonProperty("9F34")]
        public string Emv9F34 { get; set; }

        [JsonProperty("9F36")]
        public string Emv9F36 { get; set; }

        [JsonProperty("9C")]
        public string Emv9C { get; set; }

        [JsonProperty("9F26")]
        public string Emv9F26 { get; set; }

        [JsonProperty("9F27")]
        public string Emv9F27 { get; set; }

        [JsonProperty("9F37")]
        public string Emv9F37 { get; set; }
        [JsonProperty("9F33")]
        public string Emv9F33 { get; set; }
    }

    public class CardEmvCaptureReq
    {
        public string number { get; set; }

        public Expiry expiry { get; set; }

        public EmvRequest emvRequest { get; set; }
    }

    /// <summary>
    /// Wrapper that nests the card under provided, which gives the sourceOfFunds.provided.card
    /// path.
    /// </summary>
    public class ProvidedEmvCaptureReq
    {
        public CardEmvCaptureReq card { get; set; }
    }

    public class SourceOfFundsEmvCaptureReq
    {
        public string type { get; set; }

        public ProvidedEmvCaptureReq provided { get; set; }
    }

    /// <summary>
    /// Compared with the EMV auth terminal type, this one adds authorizationMethod and uses Address
    /// instead of authAddress.
    /// </summary>
    public class PosTerminalEmvCaptureReq
    {
        public string inputCapability { get; set; }
        public string panEntryMode { get; set; }
        public string location { get; set; }
        public string lane { get; set; }
        public string attended { get; set; }
        public string serialNumber { get; set; }
        public string onlineReasonCode { get; set; }
        public string cardPresenceCapability { get; set; }
        public string authorizationMethod { get; set; }
        public Address address { get; set; }
    }

}
