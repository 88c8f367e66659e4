/*
 * Confirms a PWMS merchant transfer started with an OTP by sending the verification code, the
 * order and the amounts to the PWMS host. The request is signed with a secure hash over amount,
 * MID, TxnId and channel id. It is then serialized into ExternalRequest and sent through
 * PWMSCommunicator with the OTPConfirm action. The reply is serialized into ExternalResponse and
 * mapped onto the response. It runs inside PWMSOperationBase, which has already resolved
 * requestTerminal.
 */
using System.Collections.Generic;






using Common.Message.IntegrationMessages.PWMS;

using SOLRANEX.HostsCommunicatorEngine;

using Common.Constants;

using Common.Exceptions;

using Common.Message.CubeMessages.PayLink;

using Framework.Core;

using Framework.Manager;

using SOLRANEX.Utilities;

using SOLRANEX.Security;


using Newtonsoft.Json;



namespace SOLRANEX.CubeManagement.PWMS

{
	public class ConfirmOTPTransfer : ConfirmOTPTransfer<Common.Message.CubeMessages.PWMS.ConfirmOTPTransferReq, Common.Message.CubeMessages.PWMS.ConfirmOTPTransferRes>

        {

        }



    public class ConfirmOTPTransfer<T, R> : PWMSOperationBase<T, R>

        where T : Common.Message.CubeMessages.PWMS.ConfirmOTPTransferReq, new()

        where R : Common.Message.CubeMessages.PWMS.ConfirmOTPTransferRes, new()

    {

        protected override void CallPWMSHost(T requestParameter, R responseParameter)

        {

	    // Amounts arrive in hundredths and are divided by 100m, so 12345 becomes 123.45. TID comes
	    // from the resolved terminal, while MID is taken from the request field.
	    ConfirmMerchantTransferReq request = new ConfirmMerchantTransferReq

            {

                From = requestParameter.MobileNumber, //Source Wallet Mobile Number 

                MID = requestParameter.CardAcceptorIDcode,

                TID = requestTerminal.TerminalId,

                OrderId = requestParameter.OrderId,

                Amount = requestParameter.Amount / 100m,

                IsQR = false,

                TxnId = requestParameter.TxnId,

                VerificationCode = requestParameter.VerificationCode,

                ConvertedAmount = requestParameter.ConvertedAmount / 100m,

                ExchangeFeesAmount = requestParameter.ExchangeFeesAmount / 100m,

                FeesAmount = requestParameter.FeesAmount / 100m


            };



	    request.ChannelId = CubePwmsChannelId;

            // Amount enters the hash in N2 form: two decimals with the current culture's group
            // separators, for example 1234.5 as "1,234.50" under en-US.
            Dictionary<string, string> pairs = new Dictionary<string, string>

            {

                {SecureHashKeys.Amount.ToString(), request.Amount.ToString("N2")},

                {SecureHashKeys.MID.ToString(), request.MID},

                {SecureHashKeys.TxnId.ToString(), request.TxnId.ToString()},

                {SecureHashKeys.ChannelId.ToString(), request.ChannelId.ToString() }

            };

            var data = SecureHashGenerator.ComposeData(pairs);

            request.SecureHash = SecureHash.GenerateSecureHash(data, CubePwmsSecretKey);

            ExternalRequest = JsonConvert.SerializeObject(request);

            var response = PWMSCommunicator.Instance.SendRequest<ConfirmMerchantTransferRes>(request, PWMSCommunicatorActions.OTPConfirm, RequestLanguage);

            // A null reply throws ServerConnectionError. The base Execute reports that with its
            // generic server-error message.
            if (response == null)

                throw new SOLRANEXSystemException(MwServerConstants.ServerConnectionError);

            ExternalResponse = JsonConvert.SerializeObject(response);

            responseParameter.Success = response.Success.ToString();

	    responseParameter.Message = response.Message;

            responseParameter.TxnId = response.TxnId.ToString();

            responseParameter.TxnDate = response.TxnDate;

        }



    }

}
