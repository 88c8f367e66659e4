using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages.Benefit;
using Framework.Core;
using Newtonsoft.Json;
using SOLRANEX.Adapters;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Security;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// The Benefit gateway (its host, BenefitConstants.BenefitHostId) for a merchant's Benefit account (its tranportal id and
    /// password): a payment on the gateway's payment page (action 1; its payment order, if any, in the gateway's user field
    /// udf4), and the inquiry of that payment by its track id (action 8), through the Benefit adapter.
    /// </summary>
    public class BenefitGateway
    {
        public const string Purchase = "1";
        public const string Inquiry = "8";

        private readonly HostsCommunicator host;
        private readonly BenefitAccount account;

        /// <summary>
        /// Either lookup may find nothing, so check IsAvailable before Send, which uses both host
        /// and account without checking them.
        /// </summary>
        public BenefitGateway(Merchant merchant)
        {
            host = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(h => h.HostID == BenefitConstants.BenefitHostId);
            account = BenefitAccountDBHelper.GetBenefitAccountByMerchantID(merchant.MerchantId);
        }

        public bool IsAvailable
        {
            get { return host != null && account != null; }
        }

        /// <summary>The gateway's answer (its fields as the Benefit request names them) to the action for the payment.</summary>
        public BenefitPayReq Send(string action, ExecuteTransactionReq payment, string orderId = null)
        {
            // This sets ActionCode on the caller's payment object, and it stays changed after the
            // call.
            payment.ActionCode = action;
            var adapter = MessagesAdapter.CreateAdapter(host.MessageType, host.MessageFormat);
            // The Benefit host's adapter must return a BenefitPayReq; any other type throws
            // InvalidCastException.
            var request = (BenefitPayReq)adapter.ConvertToExternalRequest(payment, host.MessageFormat);
            request.id = account.TranportalID;
            // The password is stored encrypted and is decrypted only into this outgoing request.
            request.password = RC4DataEncryption.DecryptData(account.Password);
            request.resourceKey = account.ResourceKey;
            request.udf4 = orderId;
            var answer = host.SendMessage(request) as HttpHostResponse;
            // Null when the host gives no HTTP answer or an empty body. The answer is read into
            // the request's own type.
            return answer == null || string.IsNullOrWhiteSpace(answer.ResponseStr) ? null : JsonConvert.DeserializeObject<BenefitPayReq>(answer.ResponseStr);
        }
    }
}
