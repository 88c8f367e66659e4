/*
 * Asks the PWMS host for the fees on a transaction and maps its answer into the cube response.
 * CallPWMSHost turns the request's minor-unit amount into a decimal and builds the fee inquiry. It
 * signs the amount, merchant and channel with the channel secret key, then sends the inquiry.
 * Money fields in the reply are scaled back to hundredths as strings. Both messages are kept as
 * JSON in ExternalRequest and ExternalResponse.
 */
using Common.Constants;
using Common.Message.CubeMessages;
using Common.Message.CubeMessages.PWMS;
using Common.Message.IntegrationMessages.PWMS;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Security;
using SOLRANEX.Utilities;
using System.Collections.Generic;

namespace SOLRANEX.CubeManagement.PWMS
{
    /// <summary>
    /// Closes the generic form over the concrete CheckFeesReq and CheckFeesRes message types.
    /// </summary>
    public class CheckFees : CheckFees<CheckFeesReq, CheckFeesRes>
    {
    }

    /// <summary>
    /// Class CheckFees
    /// </summary>
    public class CheckFees<T, R> : PWMSOperationBase<T, R> where T : CheckFeesReq, new() where R : CheckFeesRes, new()
    {
        /// <summary>
        /// Call PWMS host
        /// </summary>
        /// <param name="requestParameter"></param>
        /// <param name="responseParameter"></param>
        protected override void CallPWMSHost(T requestParameter, R responseParameter)
        {
            TerminalFeesInqReq terminalFeesInqReq = new TerminalFeesInqReq()
            {
                Amount = (decimal)requestParameter.Amount / 100.0m,
                MID = requestParameter.CardAcceptorIDcode,
                TID = requestTerminal.TerminalId,
                MobileNumber = requestParameter.MobileNumber,
                PIN = requestParameter.PIN,
                TxnType = 5
            };

            // Set before hashing because the channel ID is one of the hashed values.
            terminalFeesInqReq.ChannelId = this.CubePwmsChannelId;

            // The amount is hashed with two decimals, so 12.5m enters as "12.50"; group separators
            // such as in "1,234.50" follow the current culture.
            Dictionary<string, string> dataToBeHashed = new Dictionary<string, string>
            {

                { Common.Constants.SecureHashKeys.AMOUNT.ToString(), terminalFeesInqReq.Amount.ToString("N2") },
                { Common.Constants.SecureHashKeys.MID.ToString(), terminalFeesInqReq.MID },
                { Common.Constants.SecureHashKeys.CHANNELID.ToString(), terminalFeesInqReq.ChannelId.ToString() }
            };

            string dataToBeHashedStr = SecureHashGenerator.ComposeData(dataToBeHashed);

            terminalFeesInqReq.SecureHash = SecureHash.GenerateSecureHash(dataToBeHashedStr, this.CubePwmsSecretKey);

            // Fill External Request
            this.ExternalRequest = Newtonsoft.Json.JsonConvert.SerializeObject(terminalFeesInqReq);

            // The inquiry is sent as the PWMS integration base type under the GetFees action, in
            // the request language.
            var terminalFeesInqRes = PWMSCommunicator.Instance.SendRequest<TerminalFeesInqRes>((Common.Message.IntegrationMessages.PWMS.PWMSIntegrationRequestBase)terminalFeesInqReq, PWMSCommunicatorActions.GetFees, this.RequestLanguage);

            // A null reply is reported as a server connection error rather than mapped into the
            // response.
            if (terminalFeesInqRes == null)
            {
                throw new Common.Exceptions.SOLRANEXSystemException(Common.Constants.MwServerConstants.ServerConnectionError);
            }

            this.ExternalResponse = Newtonsoft.Json.JsonConvert.SerializeObject(terminalFeesInqRes);

            responseParameter.Success = terminalFeesInqRes.Success.ToString();
            responseParameter.Message = terminalFeesInqRes.Message;
            responseParameter.HasExchangeRate = terminalFeesInqRes.HasExchangeRate.ToString();
            // Decimal money values are scaled to hundredths and the int cast truncates, so 12.345
            // becomes "1234", not "1235".
            responseParameter.Amount = ((int)(terminalFeesInqRes.Amount * (decimal)100)).ToString();
            responseParameter.ConvertedAmount = ((int)(terminalFeesInqRes.ConvertedAmount * 100)).ToString();
            responseParameter.ExchangeFeesAmount = ((int)(terminalFeesInqRes.ExchangeFeesAmount * 100)).ToString();
            responseParameter.ExRateEquation = terminalFeesInqRes.ExRateEquation;
            responseParameter.FeesAmount = ((int)(terminalFeesInqRes.FeesAmount * (decimal)100)).ToString();
            responseParameter.FormatedAmount = terminalFeesInqRes.FormatedAmount;
            responseParameter.FormatedConvertedAmount = terminalFeesInqRes.FormatedConvertedAmount;
            // TotalAmount and TotalFeesAmount are copied as returned, without the hundredths
            // scaling.
            responseParameter.TotalAmount = terminalFeesInqRes.TotalAmount;
            responseParameter.TotalFeesAmount = terminalFeesInqRes.TotalFeesAmount;

        }
    }

}
