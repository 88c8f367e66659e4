/*
 * Validates the amount and both mobile numbers, then sends the deposit to the PWMS, hashing the
 * amount with the request. Only after that call returns does it look for a Tahweel merchant whose
 * contact phone is the receiver's number. If one is found, it books and then commits a credit on
 * that merchant's shadow balance and saves an AMS transaction carrying the PWMS TxnId. If the PWMS
 * call throws, no balance or AMS record is touched.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Common.Constants;
using Common.Exceptions;
using Common.DbPropertyLayer;
using Common.Message.Framework.core;
using Common.Message.IntegrationMessages.PWMS;
using Common.Message.SysPrefrencesMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>
    /// Merchant/Deposit: a deposit from one wallet to another at the PWMS. When the receiving wallet is a Meeza Digital
    /// merchant's (its contact mobile number), the amount is credited to the merchant's shadow balance and recorded as its movement (AMS) with the PWMS's transaction id.
    /// </summary>
    public class Deposit : Deposit<DepositReq, DepositRes>
    {
    }

    public class Deposit<T, R> : TransformOperationBase<T, R>
        where T : DepositReq, new()
        where R : DepositRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            // A zero or negative amount is rejected.
            if (requestParameter.Amount <= 0)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.AmountNotValid);
            }
            // Both the sender's and the receiver's numbers must pass the format check.
            if (!PWMSWallet.IsMobileNumber(requestParameter.SenderMobileNumber) || !PWMSWallet.IsMobileNumber(requestParameter.ReceiverMobileNumber))
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidMobileNumber);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var request = new WalletDepositReq
            {
                From = requestParameter.SenderMobileNumber,
                To = requestParameter.ReceiverMobileNumber,
                Amount = requestParameter.Amount
            };
            // The amount goes into the hash pairs in "N2" invariant form, so 1500 becomes
            // "1,500.00".
            var pairs = new Dictionary<string, string> { { SecureHashKeys.Amount.ToString(), requestParameter.Amount.ToString("N2", CultureInfo.InvariantCulture) } };
            var response = PWMSWallet.Send<WalletDepositRes>(request, PWMSCommunicatorActions.Deposit, CubePwmsChannelId, CubePwmsSecretKey,
                pairs, requestParameter.RequestLanguage);

            // All merchants are scanned; if several share the phone number, the first one found is
            // used.
            var merchant = MerchantDBHelper.GetAllMerchants().FirstOrDefault(m => m.IsTahweel && m.ContactPersonPhone == requestParameter.ReceiverMobileNumber);
            if (merchant != null)
            {
                // The gross and net amounts are equal, so no fee is taken from the credit.
                var balanceRequest = new ShadowBalanceReq
                {
                    MerchantRefId = merchant.MerchantRefId,
                    TrxnAmount = requestParameter.Amount,
                    TrxnNetAmount = requestParameter.Amount,
                    TrxnAction = ValidateShadowBalance.BookAction,
                    MethodId = ValidateShadowBalance.CreditMethod,
                    TransactionType = (int)Common.Constants.TransactionType.PREPAID_RELOAD,
                    BankId = merchant.BankId
                };
                // The same request is sent twice, first with the book action and then with the
                // commit action; the order matters.
                ShadowBalanceDBHelper.UpdateShadowBalance(balanceRequest);
                balanceRequest.TrxnAction = ValidateShadowBalance.CommitAction;
                ShadowBalanceDBHelper.UpdateShadowBalance(balanceRequest);
                // The PWMS TxnId is stored both as the AMS TxnId and as text in
                // ExternalReferenceId; the timestamps use local time.
                AMSTransactionsDBHelper.SaveAMSTransaction(new AMSTransactions
                {
                    TxnId = response.TxnId,
                    TransactionTypeId = (int)Common.Constants.TransactionType.PREPAID_RELOAD,
                    Amount = requestParameter.Amount,
                    NetAmount = requestParameter.Amount,
                    CRDRType = ValidateShadowBalance.CreditMethod,
                    MerchantRefID = merchant.MerchantRefId,
                    ExternalReferenceId = response.TxnId.ToString(CultureInfo.InvariantCulture),
                    CreateDateTime = DateTime.Now,
                    UpdateDateTime = DateTime.Now
                });
            }
            // Success is reported even when no merchant matched; in that case only the PWMS
            // deposit took place.
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
