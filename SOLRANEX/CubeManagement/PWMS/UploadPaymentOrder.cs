/*
 * Starts a merchant OTP transfer on the PWMS host for a POS request. It builds the host request
 * from the POS fields, signs it with a secure hash, and copies the host's success flag, message
 * and transaction id into the response. It supplies only the host-call step of PWMSOperationBase,
 * using the inherited requestTerminal, CubePwmsChannelId and CubePwmsSecretKey.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.CubeMessages.PWMS;
using Common.Message.IntegrationMessages.Invoice;
using Common.Message.IntegrationMessages.PWMS;
using Framework.Core;
using Framework.Manager;
using HtmlAgilityPack;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Security;
using SOLRANEX.Utilities;
using System.Collections.Generic;

namespace SOLRANEX.CubeManagement.PWMS
{
    public class StartOTPTransfer<T, R> : PWMSOperationBase<T, R>
        where T : StartOTPTransferReq, new()
        where R : StartOTPTransferRes, new()
    {
        protected override void CallPWMSHost(T requestParameter, R responseParameter)
        {
            // Amounts arrive in minor units and are divided by 100.0M for the host, e.g. 1250
            // becomes 12.50; the terminal id is formatted with "0", so it is sent without decimal
            // places.
            StartMerchantTransferReq startTransferReq = new StartMerchantTransferReq
            {
                OrderId = requestParameter.OrderId
                , TID = requestTerminal.TerminalId.ToString("0")
                , From = requestParameter.MobileNumber
                , PIN = requestParameter.PIN
                , MID = requestParameter.CardAcceptorIDcode
                , Amount = requestParameter.Amount / 100.0M
                , ConvertedAmount = requestParameter.ConvertedAmount / 100.0M
                , ExchangeFeesAmount = requestParameter.ExchangeFeesAmount / 100.0M
                , FeesAmount = requestParameter.FeesAmount / 100.0M
                , IsPos = true
                , IsQR = false
                , ChannelId = CubePwmsChannelId
                , ConsumerMobileNumber = requestParameter.ConsumerMobileNumber
                , StoreLabel = requestParameter.StoreLabel
                , LoyaltyNumber = requestParameter.LoyaltyNumber
                , CustomerLabel = requestParameter.CustomerLabel
                , PurposeOfTransaction = requestParameter.PurposeOfTransaction
            };

            Dictionary<string, string> composeDataDictionary = new Dictionary<string, string>();
            // The hash covers only amount, MID and channel id. Amount uses "N2", which follows the
            // current culture's separators, e.g. 1234.5 as "1,234.50" under English culture, so
            // the host must compose the same text.
            composeDataDictionary.Add(SecureHashKeys.AMOUNT.ToString(), startTransferReq.Amount.ToString("N2"));
            composeDataDictionary.Add(SecureHashKeys.MID.ToString(), startTransferReq.MID);
            composeDataDictionary.Add(SecureHashKeys.SERVICECHANNELID.ToString(), startTransferReq.ChannelId.ToString());
            string data = SecureHashGenerator.ComposeData(composeDataDictionary);

            #region create request

            // Set before the request is serialized for logging, so the logged request includes the
            // hash.
            startTransferReq.SecureHash = SecureHash.GenerateSecureHash(data, CubePwmsSecretKey);

            // Integration Log Request
            ExternalRequest = JsonConvert.SerializeObject(startTransferReq);

            StartMerchantTransferRes startTransferRes = PWMSCommunicator.Instance.SendRequest<StartMerchantTransferRes>(startTransferReq, PWMSCommunicatorActions.StartMerchantTransferWSDLMobileXchange, RequestLanguage);

            // A null host response is reported as a server connection error.
            if (startTransferRes == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants.ServerConnectionError);
            }

            ////Integration Log Response
            ExternalResponse = JsonConvert.SerializeObject(startTransferRes);


            // Success and TxnId are converted to strings for the response.
            responseParameter.Success = startTransferRes.Success.ToString();
            responseParameter.Message = startTransferRes.Message;

            responseParameter.TxnId = startTransferRes.TxnId.ToString();
            #endregion create request
        }
    }
}
