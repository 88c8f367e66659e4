/*
 * Maps the MPGS void response. It has the same top-level fields as the refund response plus
 * posTerminal, and its nested types use a VoidRes suffix to stay distinct in the namespace.
 * ToString returns its Newtonsoft JSON.
 */
using Newtonsoft.Json;
using System;

namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGSVoidRes : ExternalResponseBase
    {        
        public AuthorizationResponse authorizationResponse { get; set; }
        public string gatewayEntryPoint { get; set; }
        public string merchant { get; set; }
        public OrderVoidRes order { get; set; }
        public PosTerminalVoidRes posTerminal { get; set; }
        public ResponseVoidRes response { get; set; }
        public string result { get; set; }
        public SourceOfFundsVoidRes sourceOfFunds { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so if timeOfRecord is never set it stays DateTime.MinValue.
        /// </summary>
        public DateTime timeOfRecord { get; set; }
        public TransactionVoidRes transaction { get; set; }        
        public string version { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class ChargebackVoidRes
    {
        public decimal amount { get; set; }
        public string currency { get; set; }
    }

    /// <summary>
    /// Maps only attended and cardholderActivated from the terminal block in the reply.
    /// </summary>
    public class PosTerminalVoidRes
    {
        public string attended { get; set; }
        public string cardholderActivated { get; set; }
    }

    /// <summary>
    /// Unlike ResponseRefund, this type maps acquirerMessage but has no cardSecurityCode.
    /// </summary>
    public class ResponseVoidRes
    {
        public string acquirerCode { get; set; }
        public string acquirerMessage { get; set; }
        public string gatewayCode { get; set; }
    }

    public class ExpiryVoidRes
    {
        public string month { get; set; }
        public string year { get; set; }
    }

    public class ProvidedVoidRes
    {
        public CardVoidRes card { get; set; }
    }

    public class SourceOfFundsVoidRes
    {        
        public ProvidedVoidRes provided { get; set; }
        public string type { get; set; }
    }
}
