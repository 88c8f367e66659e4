/*
 * Data shapes for a capture exchange in JSON. MPGSCaptureReq is the outgoing body,
 * MPGSCaptureResJson and MPGSCaptureRes are two near-identical reply shapes, and the other classes
 * are the nested objects they are built from. Each top-level type's ToString hands itself to
 * JsonConvert, so property names rather than class names become JSON keys, and nesting follows the
 * object graph: sourceOfFunds holds provided, which holds card, which holds expiry and emvRequest.
 * Nothing here validates or converts values, so amounts, currencies, expiry parts and times travel
 * as the strings they are set to.
 */
using Newtonsoft.Json;

namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGSCaptureReq : ExternalRequestBase
    {
        public string apiOperation { get; set; }
        public transaction transaction { get; set; }

        /// <summary>
        /// JsonConvert runs with default settings, so every unset property is written as a
        /// null-valued key rather than left out. Any public properties inherited from
        /// ExternalRequestBase are written alongside apiOperation and transaction.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
    #region capture GPEC18
    /// <summary>
    /// The lower-case class names in this region have no effect on the JSON. Only property names,
    /// or JsonProperty names where given, reach the serialized text.
    /// </summary>
    public class transaction
    {
        public string currency { get; set; }
        /// <summary>
        /// Kept as a string, so its formatting is whatever the caller sets. For example, "10.00" is
        /// written quoted with both decimals, where a numeric type would give 10.0.
        /// </summary>
        public string amount { get; set; }
        public string source { get; set; }
        public string authorizationCode { get; set; }
    }

    /// <summary>
    /// Top of the card-data chain. type and provided are sibling keys, and each nested class below
    /// becomes its own JSON object rather than being flattened.
    /// </summary>
    public class sourceOfFunds
    {
        public string type { get; set; }
        public provided provided { get; set; }
    }

    public class provided
    {
        public card card { get; set; }
    }

    public class card
    {
        public string number { get; set; }
        public expiry expiry { get; set; }
        public emvRequest emvRequest { get; set; }
    }

    /// <summary>
    /// Month and year are separate strings, so a month such as "05" keeps its leading zero, which
    /// an integer field would drop.
    /// </summary>
    public class expiry
    {
        public string month { get; set; }
        public string year { get; set; }
    }

    /// <summary>
    /// Every key here starts with a digit, which a C# identifier cannot. The emv-prefixed property
    /// names exist only to be legal, and the serialized keys carry no prefix. Values pass through
    /// as given, with no length or character checks.
    /// </summary>
    public class emvRequest
    {
        [JsonProperty("82")]
        public string emv82 { get; set; }
        [JsonProperty("95")]
        public string emv95 { get; set; }
        [JsonProperty("9F02")]
        public string emv9F02 { get; set; }
        [JsonProperty("9A")]
        public string emv9A { get; set; }
        [JsonProperty("5F2A")]
        public string emv5F2A { get; set; }
        [JsonProperty("9F1A")]
        public string emv9F1A { get; set; }
        [JsonProperty("9F10")]
        public string emv9F10 { get; set; }
        [JsonProperty("9F34")]
        public string emv9F34 { get; set; }
        [JsonProperty("9F36")]
        public string emv9F36 { get; set; }
        [JsonProperty("9C")]
        public string emv9C { get; set; }
        [JsonProperty("9F26")]
        public string emv9F26 { get; set; }
        [JsonProperty("9F27")]
        public string emv9F27 { get; set; }
        [JsonProperty("9F37")]
        public string emv9F37 { get; set; }
        [JsonProperty("9F33")]
        public string emv9F33 { get; set; }
    }

    /// <summary>
    /// Has the same fields as MPGSposTerminal, except that MPGSposTerminal also has
    /// cardholderActivated. Both put the address in its own nested object.
    /// </summary>
    public class posTerminal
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
        public address address { get; set; }
    }

    public class address
    {
        public string country { get; set; }
        public string city { get; set; }
    }

    /// <summary>
    /// Reply shape whose source-of-funds property is named sourceOfFunds, so it binds a JSON key of
    /// that exact name.
    /// </summary>
    public class MPGSCaptureResJson : ExternalResponseBase
    {
        public authorizationResponse authorizationResponse { get; set; }
        public string gatewayEntryPoint { get; set; }
        public string merchant { get; set; }
        public order order { get; set; }
        public MPGSposTerminal posTerminal { get; set; }
        public response response { get; set; }
        public string result { get; set; }
        public sourceOfFund sourceOfFunds { get; set; }
        /// <summary>
        /// Kept as the raw string, unlike MPGSEmvAuthRes where the same field is a DateTime, so no
        /// date parsing happens for this type.
        /// </summary>
        public string timeOfRecord { get; set; }
        public MPGStransaction transaction { get; set; }
        public string version { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class MPGSCaptureRes : ExternalResponseBase
    {
        public authorizationResponse authorizationResponse { get; set; }
        public string gatewayEntryPoint { get; set; }
        public string merchant { get; set; }
        public order order { get; set; }
        public MPGSposTerminal posTerminal { get; set; }
        public response response { get; set; }
        public string result { get; set; }
        /// <summary>
        /// Named sourceOfFund, the only property that differs from MPGSCaptureResJson. Because of
        /// this, the two types bind different JSON keys for the source of funds.
        /// </summary>
        public sourceOfFund sourceOfFund { get; set; }
        public string timeOfRecord { get; set; }
        public MPGStransaction transaction { get; set; }
        public string version { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class authorizationResponse
    {
        public string responseCode { get; set; }
        public string stan { get; set; }
    }

    public class chargeback
    {
        public string amount { get; set; }
        public string currency { get; set; }
    }

    public class MPGSposTerminal
    {
        public MPGSaddress address { get; set; }
        public string attended { get; set; }
        public string authorizationMethod { get; set; }
        public string cardPresenceCapability { get; set; }
        public string cardholderActivated { get; set; }
        public string inputCapability { get; set; }
        public string lane { get; set; }
        public string location { get; set; }
        public string onlineReasonCode { get; set; }
        public string panEntryMode { get; set; }
        public string serialNumber { get; set; }
    }

    public class MPGSaddress
    {
        public string city { get; set; }
        public string country { get; set; }
    }

    public class response
    {
        public string acquirerCode { get; set; }
        public string acquirerMessage { get; set; }
        public string gatewayCode { get; set; }
    }

    /// <summary>
    /// Reply-side counterpart of sourceOfFunds. The chain continues through MPGSprovided to
    /// MPGScard.
    /// </summary>
    public class sourceOfFund
    {
        public MPGSprovided provided { get; set; }
        public string type { get; set; }
    }

    public class MPGSprovided
    {
        public MPGScard card { get; set; }
    }

    /// <summary>
    /// Holds the same fourteen tag keys as emvRequest. Each property carries both a JsonProperty
    /// and a DataMember name, and Newtonsoft gives the JsonProperty name precedence when both are
    /// present.
    /// </summary>
    public class MPGSemvRequest
    {
        [JsonProperty("5F2A")]
        [System.Runtime.Serialization.DataMemberAttribute(Name = "5F2A")]
        public string emv5F2A { get; set; }

        [JsonProperty("82")]
        [System.Runtime.Serialization.DataMemberAttribute(Name = "82")]
        public string emv82 { get; set; }

        [JsonProperty("95")]
        [System.Runtime.Serialization.DataMemberAttribute(Name = "95")]
        public string emv95 { get; set; }

        [JsonProperty("9A")]
        [System.Runtime.Serialization.DataMemberAttribute(Name = "9A")]
        public string emv9A { get; set; }

        /// <summary>
        /// Newtonsoft reads and writes this key as 9C, because the JsonProperty name overrides the
        /// DataMember name.
        /// </summary>
        [JsonProperty("9C")]
        [System.Runtime.Serialization.DataMemberAttribute(Name = "9c")]
        public string emv9c { get; set; }

        [JsonProperty("9F02")]
        [System.Runtime.Serialization.DataMemberAttribute(Name = "9F02")]
        public string emv9F02 { get; set; }

        [JsonProperty("9F10")]
        [System.Runtime.Serialization.DataMemberAttribute(Name = "9F10")]
        public string emv9F10 { get; set; }

        [JsonProperty("9F1A")]
        [System.Runtime.Serialization.DataMemberAttribute(Name = "9F1A")]
        public string emv9F1A { get; set; }

        [JsonProperty("9F26")]
        [System.Runtime.Serialization.DataMemberAttribute(Name = "9F26")]
        public string emv9F26 { get; set; }

        [JsonProperty("9F27")]
        [System.Runtime.Serialization.DataMemberAttribute(Name = "9F27")]
        public string emv9F27 { get; set; }

        [JsonProperty("9F33")]
        [System.Runtime.Serialization.DataMemberAttribute(Name = "9F33")]
        public string emv9F33 { get; set; }

        [JsonProperty("9F34")]
        [System.Runtime.Serialization.DataMemberAttribute(Name = "9F34")]
        public string emv9F34 { get; set; }

        [JsonProperty("9F36")]
        [System.Runtime.Serialization.DataMemberAttribute(Name = "9F36")]
        public string emv9F36 { get; set; }

        [JsonProperty("9F37")]
        [System.Runtime.Serialization.DataMemberAttribute(Name = "9F37")]
        public string emv9F37 { get; set; }
    }

    /// <summary>
    /// Same two string fields as expiry, with the same leading-zero behaviour.
    /// </summary>
    public class MPGSexpiry
    {
        public string month { get; set; }
        public string year { get; set; }
    }
    #endregion
}
