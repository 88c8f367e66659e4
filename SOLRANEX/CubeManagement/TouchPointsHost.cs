using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages.RENMETECTouchPoints;
using Framework.Core;
using Newtonsoft.Json.Linq;
using SOLRANEX.Adapters;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using TransactionType = Common.Constants.TransactionType;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// The loyalty points host (RENMETEC touch points) of a merchant's bank, reached through its adapter for the merchant's
    /// touch points account (the store, whose id keys the card's encryption): a card's points and what they are worth
    /// (BALANCE_ENQ: redeemedTouchPoints the points, balance their worth), a redemption's one-time code sent to the card
    /// holder (INITIAL_PAY), the redemption with that code (REDEM) and its reversal (REV).
    /// </summary>
    public class TouchPointsHost
    {
        private readonly Merchant merchant;
        private readonly Terminal terminal;
        private readonly HostsCommunicator host;
        private readonly TouchPointAccount account;

        public TouchPointsHost(Merchant merchant, Terminal terminal)
        {
            this.merchant = merchant;
            this.terminal = terminal;
            // Only the first RENMETECTouchPoints host of the merchant's bank is used. When there
            // is none, host stays null.
            host = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(h => h.MessageFormat == MessageFormat.RENMETECTouchPoints && h.BankId == merchant.BankId);
            // An account is loaded only for a touch point merchant that has an account id;
            // otherwise it stays null.
            account = merchant.IsTouchPoint && merchant.TouchPointAccountId.HasValue ? TouchPointAccountDBHelper.GetTouchPointAccount(merchant.TouchPointAccountId.Value) : null;
        }

        /// <summary>
        /// Callers must check this before HostId or Send, which read host and account without a
        /// null check.
        /// </summary>
        public bool IsAvailable
        {
            get { return host != null && account != null; }
        }

        public int HostId
        {
            get { return host.HostID; }
        }

        /// <summary>The host's answer to the call for the card (an approved redemption or reversal also in result).</summary>
        public TouchPointsResponse Send(TransactionType call, ExecuteTransactionReq card, ExecuteTransactionRes result = null)
        {
            var adapter = MessagesAdapter.CreateAdapter(host.MessageType, host.MessageFormat);
            adapter.Host = host;
            adapter.TransactionMerchant = merchant;
            adapter.TransactionTerminal = terminal;
            adapter.TransactionTypeId = (int)call;
            adapter.StoreId = account.SubMerchantId;
            // Besides the card data, the host receives both the merchant and the touch points sub
            // merchant.
            adapter.AdditionalData = new SharedReq
            {
                merchantId = merchant.MerchantId.ToString("0"),
                merchantName = merchant.MerchantName,
                subMerchantId = account.SubMerchantId,
                subMerchantName = account.SubMerchantName
            };
            var answer = host.SendMessage(adapter.ConvertToExternalRequest(card, host.MessageFormat)) as SharedRes<dynamic>;
            // A missing answer or an empty body gives null rather than an exception.
            if (answer == null || string.IsNullOrWhiteSpace(answer.ResponseStr))
            {
                return null;
            }
            // Without a result the conversion is skipped. The parsed answer is returned either
            // way.
            if (result != null)
            {
                adapter.ConvertFromExternalResponse(answer, result);
            }
            // A body without a "response" property gives null. A body that is not JSON makes
            // JObject.Parse throw.
            var response = JObject.Parse(answer.ResponseStr)["response"];
            return response == null ? null : response.ToObject<TouchPointsResponse>();
        }
    }
}
