/*
 * Builds an Apple Pay merchant session request from stored account and bank data, sends it to the
 * configured session URL, and copies the JSON answer onto the response. The account, the bank and
 * the domain are all looked up before the request goes out. Any gap in them stops the call with
 * InvalidPaymentMethod before any HTTP request is sent. An answer that carries no
 * merchantSessionIdentifier is refused the same way after the call.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using Common.Constants;
using Common.Exceptions;
using Framework.Core;
using Framework.Manager;
using Newtonsoft.Json;
using PayInterface.Messages.Cube;
using SOLRANEX.DBHelper;
using ApplePayStartSessionReq = Common.Message.CubeMessages.PayLink.ApplePayStartSessionReq;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// The Apple Pay merchant session that the payer's browser validates the merchant with: asked of Apple's payment session
    /// service (conf parameter ApplePaySessionURL) for the merchant's Apple Pay account (its internal merchant identifier)
    /// on the first of its bank's Apple Pay domains, the bank being registered for Apple Pay (IsApplePay, EncryptTo).
    /// </summary>
    public class ApplePayStartSession : PayLinkOperationBase<ApplePayStartSessionReq, ApplePayStartSessionRes>
    {
        protected override void ExecuteInternal(ApplePayStartSessionReq requestParameter, ApplePayStartSessionRes responseParameter)
        {
            // A merchant with no ApplePayAccountId, or a bank that is not found, leaves the value
            // null; the combined check below then rejects it.
            var account = requestMerchant.ApplePayAccountId.HasValue ? ApplePayAccountDBHelper.GetApplePayAccount(requestMerchant.ApplePayAccountId.Value) : null;
            var bank = requestMerchant.BankId.HasValue ? BankConfigurationDBHelper.GetBankConfigurationByBankId(requestMerchant.BankId.Value) : null;
            // DomainNames may list several domains separated by commas, semicolons or spaces, and
            // empty entries are dropped. For example, ", d1;d2" yields d1, while a null or blank
            // list yields null.
            string domain = bank == null || bank.DomainNames == null ? null
                : bank.DomainNames.Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
            // Each condition maps to the same InvalidPaymentMethod error, so the caller cannot
            // tell which requirement was missing.
            if (account == null || string.IsNullOrWhiteSpace(account.InternalMerchantIdentifier) || bank == null || !bank.IsApplePay
                || string.IsNullOrWhiteSpace(bank.EncryptTo) || domain == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidPaymentMethod);
            }
            // initiative "web" with the domain as initiativeContext asks for a session for a web
            // page served from that domain.
            string request = JsonConvert.SerializeObject(new
            {
                merchantIdentifier = account.InternalMerchantIdentifier,
                displayName = requestMerchant.MerchantName,
                initiative = "web",
                initiativeContext = domain
            });
            string answer;
            // The 30-second timeout bounds the wait, and .Result blocks this thread until the post
            // and the body read finish; the using block disposes the client afterwards.
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
            {
                var sent = client.PostAsync(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.ApplePaySessionURL),
                    new StringContent(request, Encoding.UTF8, "application/json")).Result;
                answer = sent.Content.ReadAsStringAsync().Result;
            }
            // PopulateObject copies the JSON properties that match the response's members onto the
            // existing object, so the session fields are passed through as the service returned
            // them.
            JsonConvert.PopulateObject(answer, responseParameter);
            // The session identifier is the only field checked; an answer without it is treated as
            // a refused session.
            if (string.IsNullOrWhiteSpace(responseParameter.merchantSessionIdentifier))
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidPaymentMethod);
            }
            responseParameter.Success = true;
        }
    }
}
