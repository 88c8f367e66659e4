/*
 * Maps the MPGS magnetic-stripe authorization response. It holds the top-level result,
 * timeOfRecord and version around nested authorization, order, POS terminal, response-code,
 * source-of-funds and transaction blocks. Each nested type has a MagneticRes suffix, which lets it
 * sit beside the same-shaped Refund and VoidRes types in one namespace. ToString returns the
 * object as Newtonsoft JSON.
 */
using Newtonsoft.Json;
using System;

namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGSMagneticAuthRes : ExternalResponseBase
    {        
        public AuthorizationResponseMagneticRes authorizationResponse { get; set; }
        public string gatewayEntryPoint { get; set; }
        public string merchant { get; set; }        
        public OrderMagneticRes order { get; set; }
        public PosTerminalMagneticRes posTerminal { get; set; }
        public ResponseMagneticRes response { get; set; }
        public string result { get; set; }
        public SourceOfFundsMagneticRes sourceOfFunds { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so if timeOfRecord is never set it stays DateTime.MinValue,
        /// which callers can mistake for a real time.
        /// </summary>
        public DateTime timeOfRecord { get; set; }
        public TransactionMagneticRes transaction { get; set; }
        public string version { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class AuthorizationResponseMagneticRes
    {
        /// <summary>
        /// Both values stay as strings, so no parsing or validation happens when they are mapped.
        /// </summary>
        public string posData { get; set; }
        public string transactionIdentifier { get; set; }
    }

   

    /// <summary>
    /// Holds the terminal settings echoed back in the reply. Compared with PosTerminalMagneticReq,
    /// it has no onlineReasonCode.
    /// </summary>
    public class PosTerminalMagneticRes
    {        
        public string attended { get; set; }
        public string cardholderActivated { get; set; }
        public string inputCapability { get; set; }
        public string lane { get; set; }
        public string location { get; set; }
        public string panEntryMode { get; set; }
        public string pinEntryCapability { get; set; }

       
    }

    /// <summary>
    /// Maps only the two codes. The acquirerMessage that ResponseVoidRes maps is not read here.
    /// </summary>
    public class ResponseMagneticRes
    {
        public string acquirerCode { get; set; }
        public string gatewayCode { get; set; }
    }

    public class ExpiryMagneticRes
    {
        public string month { get; set; }
        public string year { get; set; }
    }

    public class ProvidedMagneticRes
    {
        public CardMagneticRes card { get; set; }
    }

    public class SourceOfFundsMagneticRes
    {        
        public ProvidedMagneticRes provided { get; set; }
        public string type { get; set; }
    }

    public class AcquirerMagneticRes
    {
        public int batch { get; set; }
        public string id { get; set; }
        public string merchantId { get; set; }
    }
}
