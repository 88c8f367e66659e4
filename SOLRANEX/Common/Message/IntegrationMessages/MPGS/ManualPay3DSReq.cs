/*
 * Request body for a card payment that carries earlier authentication results. MPGSManualPayReq
 * groups order, session, transaction, sourceOfFunds and an authentication block. The
 * authentication block holds per-version result objects under 3ds, 3ds1 and 3ds2, alongside
 * version, payer interaction and redirect data; its customized part nests an ACS URL and cReq
 * under 3DS. Card can carry a number with security code, track2, EMV tags or device-payment data
 * side by side.
 */
using Newtonsoft.Json;

namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGSManualPayReq : ExternalRequestBase
    {
        public string apiOperation { get; set; }
        public MPGSAuthentication authentication { get; set; }
        public MPGSPayOrder order { get; set; }
        public PaySession session { get; set; }
        public MPGSManualPaySourceOfFunds sourceOfFunds { get; set; }
        public MPGSPayTransaction transaction { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class PaySession
    {
        public string id { get; set; }
        public string version { get; set; }
    }
    public class MPGS3DSecure
    {
        public string acsEci { get; set; }
        public string authenticationToken { get; set; }
        public string transactionId { get; set; }
    }

    public class MPGS3DSecure1
    {
        public string paResStatus { get; set; }
        public string veResEnrolled { get; set; }
    }

    public class MPGSAuthentication
    {
        /// <summary>
        /// These keys are written exactly as given, in lower case. The customized redirect below
        /// uses an upper-case 3DS key on a different object.
        /// </summary>
        [JsonProperty("3ds")]
        public MPGS3DSecure _3ds { get; set; }

        [JsonProperty("3ds1")]
        public MPGS3DSecure1 _3ds1 { get; set; }

        [JsonProperty("3ds2")]
        public MPGS3DSecure2 _3ds2 { get; set; }
        public string version { get; set; }

        public string payerInteraction { get; set; }
        public string redirectHtml { get; set; }
        public MPGSAuthenticationRedirect redirect { get; set; }
    }

    public class MPGSManualPaySourceOfFunds
    {
        /// <summary>
        /// The JsonProperty repeats the property's own name, so the key is type either way.
        /// </summary>
        [JsonProperty("type")]
        public string type { get; set; }
        public MPGSManualPayProvided provided { get; set; }
    }

    public class MPGSManualPayProvided
    {
        public Card card { get; set; }
    }

    public class Card
    {
        public string number { get; set; }
        public string securityCode { get; set; }
        /// <summary>
        /// Uses MPGReqExpiry, not the Expiry class that CardEmv and CardMagneticCaptureReq share.
        /// </summary>
        public MPGReqExpiry expiry { get; set; }
        public string track2 { get; set; }
        /// <summary>
        /// The sixteen-key EmvRequest from EMVAuthorizeRes.cs, so its JSON keys match the EMV
        /// authorization card.
        /// </summary>
        public EmvRequest emvRequest { get; set; }
        public string sequenceNumber { get; set; }
        public DevicePayment devicePayment { get; set; }
    }

    public class MPGSAuthenticationRedirect
    {
        public string domainName { get; set; }
        public MPGSAuthenticationRedirectCustomized customized { get; set; }
    }

    public class MPGSAuthenticationRedirectCustomized
    {
        /// <summary>
        /// Maps the digit-leading key 3DS onto the underscore-prefixed property.
        /// </summary>
        [JsonProperty("3DS")]
        public MPGSAuthenticationRedirectCustomized3DS _3DS { get; set; }
    }

    public class MPGSAuthenticationRedirectCustomized3DS
    {
        public string acsUrl { get; set; }
        public string cReq { get; set; }
    }
}
