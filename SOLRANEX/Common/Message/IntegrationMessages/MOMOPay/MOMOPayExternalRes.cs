/*
 * Wraps a provider HTTP reply. It holds the raw body text, the transaction type, an optional HTTP
 * status and the URL.
 */
using Common.Constants;
using Newtonsoft.Json;
using System.Net;

namespace Common.Message.IntegrationMessages.MOMOPay
{
    public class MOMOPayExternalRes : ExternalResponseBase
    {
        public string ResponseStr { get; set; }
        public MOMOPayConstants.MOMOPayTransactionType MoMoPayTxnTypeId { get; set; }
        public HttpStatusCode? ResponseCode { get; set; }
        public string URL { get; set; }
        /// <summary>
        /// Serializes the whole object, raw body included, to JSON using Newtonsoft's default
        /// settings, for logging or display.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
