using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Manager;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TransactionManagement
{
    /// <summary>
    /// Transaction/FetchMerchantAvailableWithdrawalBalance: what each merchant of the bank may withdraw (its shadow
    /// balance less what is booked, in minor units), with the digits of the bank's currency.
    /// </summary>
    public class FetchMerchantAvailableWithdrawalBalance : FetchMerchantAvailableWithdrawalBalance<MerchantsAvailableWithdrawalBalanceReq, MerchantsAvailableWithdrawalBalanceRes>
    {
    }

    public class FetchMerchantAvailableWithdrawalBalance<T, R> : TransformOperationBase<T, R>
        where T : MerchantsAvailableWithdrawalBalanceReq, new()
        where R : MerchantsAvailableWithdrawalBalanceRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // A bank's user always sees his own bank; only a user with no bank chooses one in the
            // request.
            var bankId = profile.BankId ?? requestParameter.BankId;
            responseParameter.DecimalFraction = CurrencyManagement.GetDecimalFraction(SysConfigurationManager.GetDefaultCurrency(bankId)?.ParamValue);
            responseParameter.Merchant = AMSTransactionsDBHelper.GetMerchantsAvailableWithdrawalBalance(bankId);
            // The count is the size of the whole list, because the balances are not paged.
            responseParameter.TotalCount = responseParameter.Merchant.Count;
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
