/*
 * Starts a Samsung Pay purchase for a pay link. It finds the merchant's Samsung Pay service and
 * its bank's Samsung host, and has the host create the transaction. Only after the host accepts
 * does it save a pending ThreeDSTransaction, keyed by a fresh GUID, that holds the host's answer
 * and an encrypted DorreNoCardReq for the later payment. The GUID, merchant id and terminal id go
 * in the query string of both the callback address and the returned CheckWallet address, so both
 * later requests carry the token of the saved record.
 */
using System;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Merchant = Common.DbPropertyLayer.Merchant;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.CubeMessages.PayLink;
using Common.Message.Framework.core;
using Common.Message.IntegrationMessages.Samsung;
using Framework.Core;
using Framework.Manager;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PayInterface.Messages.Cube;
using InitiateSamsungPayReq = Common.Message.CubeMessages.PayLink.InitiateSamsungPayReq;
using SOLRANEX.Adapters;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Security;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// A Samsung Pay payment of the pay page (a CyberSource merchant whose CyberSource account names its Samsung Pay service,
    /// at its bank's Samsung host): the transaction created at Samsung for the amount waits (ThreeDSTransaction "SAMSUNG":
    /// the SDK script, the service, Samsung's answer and the callback) and the answer names the page that opens Samsung's
    /// payment sheet (ThreeDSChecker/CheckWallet). Samsung returns the payer to the callback (ThreeDSChecker/Process3DS) with
    /// ref_id, whose payment credential DorreNoCard then pays with through the card's route.
    /// </summary>
    public class InitiateSamsungPay : PayLinkOperationBase<InitiateSamsungPayReq, InitiateSamsungPayRes>
    {
        protected override void ExecuteInternal(InitiateSamsungPayReq requestParameter, InitiateSamsungPayRes responseParameter)
        {
            // Both lookups return null rather than throw when the merchant has no Samsung setup.
            // So this one check covers three cases: a merchant that is not CyberSource, an account
            // with no service id, and a bank with no Samsung host.
            string serviceId = ServiceId(requestMerchant, merchantChannel);
            var host = Host(requestMerchant);
            if (serviceId == null || host == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidPaymentMethod);
            }
            // The amount is checked after the payment method, so a merchant without Samsung Pay
            // gets InvalidPaymentMethod even for a zero amount.
            if (requestParameter.AmountTrxn <= 0)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidRequest);
            }
            // The token becomes the TxnGuid key of the saved record. The "N" format writes it as
            // 32 hex digits without hyphens, which is the form placed in both addresses.
            var token = Guid.NewGuid();
            // TrimEnd removes any trailing slashes, so the paths appended below start with exactly
            // one slash.
            string lightbox = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.LightboxURL).TrimEnd('/');
            // MID and TID come from the request's own fields, not from the resolved merchant and
            // terminal objects.
            string ids = string.Format("token={0}&MID={1}&TID={2}", token.ToString("N"), requestParameter.MerchantId, requestParameter.TerminalId);
            string callback = lightbox + "/ThreeDSChecker/Process3DS?" + ids;

            // The adapter's host, merchant, terminal, channel, web flag and Samsung type and
            // service are all set before the ConvertToExternalRequest call below.
            var adapter = MessagesAdapter.CreateAdapter(host.MessageType, host.MessageFormat);
            adapter.Host = host;
            adapter.TransactionMerchant = requestMerchant;
            adapter.TransactionTerminal = requestTerminal;
            adapter.MerchantChannel = merchantChannel;
            adapter.IsWebRequest = true;
            adapter.SamsungTxnTypeId = SamsungConstants.TrasnactionType.Purchase;
            adapter.SamsungServiceId = serviceId;
            // The `as SharedRes` cast gives null for any other response type, and the next lines
            // treat that the same as no answer.
            var answer = host.SendMessage(adapter.ConvertToExternalRequest(new ExecuteTransactionReq
            {
                AmountTrxn = requestParameter.AmountTrxn.ToString(),
                CurrencyCodeTrxn = requestParameter.CurrencyCodeTrxn,
                ResponseUrl = callback,
                IsWebRequest = true
            }, host.MessageFormat)) as SharedRes;
            // An absent or blank ResponseStr becomes null instead of reaching JObject.Parse, which
            // throws on an empty string.
            var created = answer == null || string.IsNullOrWhiteSpace(answer.ResponseStr) ? null : JObject.Parse(answer.ResponseStr);
            // Only a resultCode of "0" counts as created. Otherwise resultMessage is the error
            // text, and ServerConnectionError is used when there was no answer or the message is
            // missing.
            if (created == null || (string)created["resultCode"] != "0")
            {
                throw new SOLRANEXBusinessException((created == null ? null : (string)created["resultMessage"]) ?? MwServerConstants.ServerConnectionError);
            }

            // The record is written only after the host accepted, so a failed creation leaves no
            // token behind. Command keeps the host's raw answer and ThreeDSXID its id.
            // PaymentRequest is the DorreNoCardReq, serialized to JSON and then RC4-encrypted. Its
            // NotifyOrderPayment is true only when an OrderID was given.
            ThreeDSTransactionDBHelper.SaveThreeDSTransaction(new ThreeDSTransaction
            {
                TxnGuid = token,
                MerchantRefId = requestMerchant.MerchantRefId,
                TerminalId = requestTerminal.TerminalId,
                GatewayType = GatewayType,
                ThreeDSId = serviceId,
                ThreeDSXID = (string)created["id"],
                PaymentServerURL = host.SdkUrl,
                Command = answer.ResponseStr,
                ResponseURL = callback,
                PaymentRequest = RC4DataEncryption.EncryptData(JsonConvert.SerializeObject(new DorreNoCardReq
                {
                    MerchantId = requestParameter.MerchantId,
                    TerminalId = requestParameter.TerminalId,
                    AmountTrxn = requestParameter.AmountTrxn,
                    CurrencyCodeTrxn = requestParameter.CurrencyCodeTrxn,
                    OrderId = requestParameter.OrderID,
                    NotifyOrderPayment = !string.IsNullOrWhiteSpace(requestParameter.OrderID),
                    ReturnURL = requestParameter.ReturnURL,
                    IsWebRequest = true
                }))
            });
            // This address carries the same token, MID and TID as the callback address saved in
            // the record.
            responseParameter.ThreeDSUrl = lightbox + "/ThreeDSChecker/CheckWallet?" + ids;
            responseParameter.Success = true;
        }

        /// <summary>
        /// This value is stored in GatewayType of each ThreeDSTransaction that this operation
        /// saves.
        /// </summary>
        public const string GatewayType = "SAMSUNG";

        /// <summary>The Samsung Pay service of the merchant's CyberSource account (a CyberSource merchant's only).</summary>
        public static string ServiceId(Merchant merchant, FetchMerchantChannelRes channel)
        {
            // Takes the first CyberSource account with a non-blank SamsungPayServiceId. For a
            // merchant that is not CyberSource, the result is null and the channel is never read.
            var account = merchant.IsCyberSource ? channel.CyberSourceAccountId.FirstOrDefault(a => !string.IsNullOrWhiteSpace(a.SamsungPayServiceId)) : null;
            return account == null ? null : account.SamsungPayServiceId;
        }

        /// <summary>The Samsung Pay host of the merchant's bank.</summary>
        public static SamsungCommunicator Host(Merchant merchant)
        {
            // Takes the first registered host with the Samsung message format and the merchant's
            // bank. The as-cast gives null if that host is not a SamsungCommunicator, and
            // FirstOrDefault gives null when nothing matches.
            return MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(h => h.MessageFormat == MessageFormat.Samsung && h.BankId == merchant.BankId) as SamsungCommunicator;
        }
    }
}
