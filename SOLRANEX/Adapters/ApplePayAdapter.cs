using Common.Constants;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.MPGS;
using Newtonsoft.Json;

namespace SOLRANEX.Adapters
{
    /// <summary>
    /// Adapter of the Apple Pay host: the card (device account number and expiry) that the wallet gives is paid through
    /// the card gateway API of MPGS (the merchant's gateway account on the Apple Pay host); a payment of the pay page's Apple
    /// Pay (ApplePayPaymentToken) is a PAY of the wallet's payment token, which the gateway decrypts.
    /// </summary>
    public class ApplePayAdapter : MPGSMessagesAdapter
    {
        public const string WalletProvider = "APPLE_PAY";

        public override ExternalRequestBase ConvertToExternalRequest(ExecuteTransactionReq internalRequest, MessageFormat format)
        {
            // Without a wallet token, this is a plain card payment through the MPGS adapter.
            if (string.IsNullOrWhiteSpace(internalRequest.ApplePayPaymentToken))
            {
                return base.ConvertToExternalRequest(internalRequest, format);
            }
            // The JSON round trip copies the request, so defaulting the expiry below leaves the
            // caller's request as it was.
            var card = JsonConvert.DeserializeObject<ExecuteTransactionReq>(JsonConvert.SerializeObject(internalRequest));
            // A placeholder expiry lets the base conversion run when the wallet gave none.
            card.DateExpiration = card.DateExpiration ?? "0000";
            var pay = base.ConvertToExternalRequest(card, format) as MPGSManualPayReq;
            if (pay != null)
            {
                // The provided card is replaced whole by the token, so any number and expiry the
                // base set are not sent.
                pay.sourceOfFunds.provided.card = new Card { devicePayment = new DevicePayment { paymentToken = internalRequest.ApplePayPaymentToken } };
                pay.order.walletProvider = WalletProvider;
            }
            return pay;
        }
    }
}
