/*
 * Checks that an original transaction id and an amount are present and positive. It then forwards
 * the advice fields to the PWMS, hashing the amount and the original transaction id with the
 * request. Success is set only if the PWMS call returns without throwing.
 */
using System.Collections.Generic;
using System.Globalization;
using Common.Constants;
using Common.Exceptions;
using Common.Message.IntegrationMessages.PWMS;
using Common.Message.SysPrefrencesMessages;
using Framework.Core;
using Framework.Definitions;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>Merchant/ForceAdvice: sends the PWMS an advice it must apply to one of its transactions (e.g. a deposit whose answer was lost).</summary>
    public class ForceAdvice : ForceAdvice<ForceAdviceReq, ForceAdviceRes>
    {
    }

    public class ForceAdvice<T, R> : TransformOperationBase<T, R>
        where T : ForceAdviceReq, new()
        where R : ForceAdviceRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            // A null transaction id counts as 0, so it is rejected the same way as a zero or
            // negative one.
            if (requestParameter.OriginalTransactionId.GetValueOrDefault() <= 0 || requestParameter.Amount <= 0)
            {
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Every advice field is copied from the request unchanged.
            var request = new WalletForceAdviceReq
            {
                OriginalTransactionId = requestParameter.OriginalTransactionId,
                AdviceId = requestParameter.AdviceId,
                Amount = requestParameter.Amount,
                ConvenienceFee = requestParameter.ConvenienceFee,
                Tips = requestParameter.Tips,
                TransactionTypeID = requestParameter.TransactionTypeID,
                SenderMerchantId = requestParameter.SenderMerchantId,
                ReceiverMerchantId = requestParameter.ReceiverMerchantId,
                ReceiverName = requestParameter.ReceiverName,
                QRcode = requestParameter.QRcode
            };
            // The amount is sent in "N2" invariant form, for example 25 becomes "25.00", together
            // with the original transaction id; validation has already made sure the id is
            // present.
            var pairs = new Dictionary<string, string>
            {
                { SecureHashKeys.Amount.ToString(), requestParameter.Amount.ToString("N2", CultureInfo.InvariantCulture) },
                { SecureHashKeys.TxnId.ToString(), requestParameter.OriginalTransactionId.ToString() }
            };
            // The response body is not read; reaching the next line means the PWMS accepted the
            // advice.
            PWMSWallet.Send<PWMSIntegrationResponseBase>(request, PWMSCommunicatorActions.ForceAdvice, CubePwmsChannelId, CubePwmsSecretKey,
                pairs, requestParameter.RequestLanguage);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
