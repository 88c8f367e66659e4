/*
 * Reply shape for a 3-D Secure check, plus the request shape for a capture using track data. The
 * reply nests _3DSecure under the key 3DSecure. That object holds status strings and redirect
 * details, with an ACS URL and paReq inside customized, while Response carries a single
 * recommendation string. MPGSMagneticCaptureReq groups transaction, sourceOfFunds and posTerminal
 * as sibling objects, with the card number, Expiry and track2 under sourceOfFunds.provided.card.
 * Both top-level types serialize themselves with JsonConvert in ToString.
 */
using Newtonsoft.Json;

namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGS3DSCheckRes : ExternalResponseBase
    {
        /// <summary>
        /// C# names cannot start with a digit, so the keys 3DSecure and 3DSecureId are mapped onto
        /// underscore-prefixed properties. Without these attributes the keys would be _3DSecure and
        /// _3DSecureId.
        /// </summary>
        [JsonProperty("3DSecure")]
        public _3DSecure _3DSecure { get; set; }
        [JsonProperty("3DSecureId")]
        public string _3DSecureId { get; set; }
        public string merchant { get; set; }
        public Response response { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class customized
    {
        public string acsUrl { get; set; }
        public string paReq { get; set; }
    }

    public class _AuthenticationRedirect
    {
        public customized customized { get; set; }
    }

    public class _3DSecure
    {
        public _AuthenticationRedirect authenticationRedirect { get; set; }
        public string veResEnrolled { get; set; }
        public string xid { get; set; }
        public string acsEci { get; set; }
        public string authenticationToken { get; set; }
        public string paResStatus { get; set; }
    }
    public class Response
    {
        public string gatewayRecommendation { get; set; }
    }
    #region captureMag GPEC18
    public class MPGSMagneticCaptureReq : ExternalRequestBase
    {
        public string apiOperation { get; set; }
        public TransactionMagneticCaptureReq transaction { get; set; }
        public SourceOfFundsMagneticCaptureReq sourceOfFunds { get; set; }
        public PosTerminalMagneticCaptureReq posTerminal { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
    public class TransactionMagneticCaptureReq
    {
        public string currency { get; set; }
        public string amount { get; set; }
        public string source { get; set; }
        public string authorizationCode { get; set; }
    }

    public class CardMagneticCaptureReq
    {
        public string number { get; set; }
        /// <summary>
        /// This is the Expiry class declared in EMVAuthorizeRes.cs, shared with CardEmv.
        /// </summary>
        public Expiry expiry { get; set; }
        public string track2 { get; set; }
    }

    public class ProvidedMagneticCaptureReq
    {
        public CardMagneticCaptureReq card { get; set; }
    }

    public class SourceOfFundsMagneticCaptureReq
    {
        public string type { get; set; }
        public ProvidedMagneticCaptureReq provided { get; set; }
    }

    /// <summary>
    /// Same fields as posTerminal in CaptureReq.cs minus serialNumber and the address object.
    /// </summary>
    public class PosTerminalMagneticCaptureReq
    {
        public string inputCapability { get; set; }
        public string panEntryMode { get; set; }
        public string location { get; set; }
        public string lane { get; set; }
        public string attended { get; set; }
        public string onlineReasonCode { get; set; }
        public string cardPresenceCapability { get; set; }
        public string authorizationMethod { get; set; }
    }
    #endregion
}
