/*
 * Request body for an MPGS magnetic-stripe authorization. It holds the order, the transaction, a
 * source of funds whose card carries number, expiry, track2 and pin, and the POS terminal details.
 * ToString returns the Newtonsoft JSON of the whole tree.
 */
using Newtonsoft.Json;

namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGSMagneticAuthReq : ExternalRequestBase
    {
        public string apiOperation { get; set; }
        public Order order { get; set; }
        public Transaction transaction { get; set; }
        public SourceOfFundsMagneticReq sourceOfFunds { get; set; }
        public PosTerminalMagneticReq posTerminal { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class CardMagneticReq
    {
        public string number { get; set; }
        public string sequenceNumber { get; set; }
        public Expiry expiry { get; set; }
        public string track2 { get; set; }
    }

    /// <summary>
    /// The card under provided is CardMagneticAuthReq, the variant that carries a pin and an
    /// MPGReqExpiry.
    /// </summary>
    public class ProvidedMagneticReq
    {
        public CardMagneticAuthReq card { get; set; }
    }

    public class CardMagneticAuthReq
    {
        public string number { get; set; }
        public MPGReqExpiry expiry { get; set; }
        public string track2 { get; set; }
        /// <summary>
        /// pin is a nested SourceOfFundsProvidedCardPin object, not a flat string, so it serializes
        /// as its own JSON object.
        /// </summary>
        public SourceOfFundsProvidedCardPin pin { get; set; }
    }

    public class SourceOfFundsMagneticReq
    {
        public string type { get; set; }

        public ProvidedMagneticReq provided { get; set; }
    }

    /// <summary>
    /// Unlike the EMV terminal types, this one adds pinEntryCapability and cardholderActivated and
    /// has no address, serialNumber or cardPresenceCapability.
    /// </summary>
    public class PosTerminalMagneticReq
    {
        public string lane { get; set; }
        public string panEntryMode { get; set; }
        public string pinEntryCapability { get; set; }
        public string attended { get; set; }
        public string cardholderActivated { get; set; }
        public string inputCapability { get; set; }
        public string location { get; set; }
        public string onlineReasonCode { get; set; }
    }


}
