/*
 * Reply shape for an EMV authorization, plus the card-data classes used to build EMV requests.
 * MPGSEmvAuthRes nests its own EmvAuthRes-suffixed types and, unlike the capture replies, types
 * timeOfRecord as DateTime. The request side chains SourceOfFunds through Provided to CardEmv,
 * which carries number, Expiry, EmvRequest, sequence number, track2 and a pin object. EmvResponse
 * maps three further tag keys.
 */
using Newtonsoft.Json;
using System;

namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGSEmvAuthRes : ExternalResponseBase
    {
        public AuthorizationResponseEmvAuthRes authorizationResponse { get; set; }
        public string gatewayEntryPoint { get; set; }
        public string merchant { get; set; }
        public OrderEmvAuthRes order { get; set; }
        public PosTerminalEmvAuthRes posTerminal { get; set; }
        public ResponseEmvAuthRes response { get; set; }
        public string result { get; set; }
        public SourceOfFundsEmvAuthRes sourceOfFunds { get; set; }
        /// <summary>
        /// Newtonsoft parses the reply's date text into this DateTime. An absent key leaves
        /// DateTime.MinValue, and text that cannot be read as a date makes deserialization throw.
        /// </summary>
        public DateTime timeOfRecord { get; set; }
        public TransactionEmvAuthRes transaction { get; set; }
        public string version { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
    public class ChargebackEmvAuthRes
    {
        /// <summary>
        /// Typed int, unlike the string amounts elsewhere in these files, so it serializes as a
        /// bare number: 150 rather than "150".
        /// </summary>
        public int amount { get; set; }
        public string currency { get; set; }
    }
    public class AddressEmvAuthRes
    {
        public string country { get; set; }
    }
    /// <summary>
    /// Its AddressEmvAuthRes holds the country only, and it lacks the authorizationMethod that
    /// MPGSposTerminal has.
    /// </summary>
    public class PosTerminalEmvAuthRes
    {
        public AddressEmvAuthRes address { get; set; }
        public string attended { get; set; }
        public string cardPresenceCapability { get; set; }
        public string cardholderActivated { get; set; }
        public string inputCapability { get; set; }
        public string lane { get; set; }
        public string location { get; set; }
        public string onlineReasonCode { get; set; }
        public string panEntryMode { get; set; }
        public string serialNumber { get; set; }
    }
    public class ResponseEmvAuthRes
    {
        public string acquirerCode { get; set; }
        public string acquirerMessage { get; set; }
        public string gatewayCode { get; set; }
    }
    public class ExpiryEmvAuthRes
    {
        public string month { get; set; }
        public string year { get; set; }
    }
    public class ProvidedEmvAuthRes
    {
        public CardEmvAuthRes card { get; set; }
    }
    public class SourceOfFundsEmvAuthRes
    {
        public ProvidedEmvAuthRes provided { get; set; }
        public string type { get; set; }
    }
    /// <summary>
    /// amount and currency are strings passed through unchanged, and subMerchant nests as its own
    /// object.
    /// </summary>
    public class Order
    {
        public string amount { get; set; }
        public string currency { get; set; }
        public string merchantCategoryCode { get; set; }
        public MPGSOrderSubMerchant subMerchant { get; set; }
    }

    public class Transaction
    {
        public string source { get; set; }
        public string reference { get; set; }
    }
    #region EmvAuth GPEC18
    /// <summary>
    /// Shared by CardEmv and CardMagneticCaptureReq, so any change here alters both request shapes.
    /// </summary>
    public class Expiry
    {
        public string month { get; set; }
        public string year { get; set; }
    }

    /// <summary>
    /// Has the fourteen tag keys of emvRequest in CaptureReq.cs plus 84 and 5F34, sixteen in all.
    /// Card in ManualPay3DSReq.cs also uses this type. JsonProperty fixes every key, so renaming a
    /// property has no effect on the JSON.
    /// </summary>
    public class EmvRequest
    {
        [JsonProperty("84")]
        public string EMV84 { get; set; }
        [JsonProperty("5F34")]
        public string Emv5F34 { get; set; }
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

    /// <summary>
    /// Keys 91, 71 and 72 start with digits, which is why the properties carry an Emv prefix.
    /// </summary>
    public class EmvResponse
    {
        [JsonProperty("91")]
        public string Emv91 { get; set; }
        [JsonProperty("71")]
        public string Emv71 { get; set; }
        [JsonProperty("72")]
        public string Emv72 { get; set; }
    }

    /// <summary>
    /// None of these members is required by the type. Under default serializer settings, any left
    /// unset, such as track2 when only emvRequest is filled, is written as null.
    /// </summary>
    public class CardEmv
    {
        public string number { get; set; }
        public Expiry expiry { get; set; }
        public EmvRequest emvRequest { get; set; }
        public string sequenceNumber { get; set; }
        public string track2 { get; set; }
        public SourceOfFundsProvidedCardPin pin { get; set; }
    }

    public class Provided
    {
        public CardEmv card { get; set; }
    }

    public class SourceOfFunds
    {
        public string type { get; set; }
        public Provided provided { get; set; }
    }

    public class Address
    {
        public string country { get; set; }
        public string city { get; set; }
    }

    /// <summary>
    /// Differs from posTerminal in CaptureReq.cs by having cardholderActivated instead of
    /// authorizationMethod, and it has no address object.
    /// </summary>
    public class PosTerminal
    {
        public string inputCapability { get; set; }
        public string panEntryMode { get; set; }
        public string location { get; set; }
        public string lane { get; set; }
        public string attended { get; set; }
        public string serialNumber { get; set; }
        public string onlineReasonCode { get; set; }
        public string cardPresenceCapability { get; set; }
        public string cardholderActivated { get; set; }
    }
    #endregion
}
