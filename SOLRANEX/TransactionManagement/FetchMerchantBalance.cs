using System;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Manager;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TransactionManagement
{
    /// <summary>
    /// Transaction/FetchMerchantBalance: a merchant's current (shadow) balance in the minor unit of its bank's default
    /// currency, with the digits of that unit.
    /// </summary>
    public class FetchMerchantBalance : FetchMerchantBalance<FetchMerchantBalanceReq, FetchMerchantBalanceRes>
    {
    }

    public class FetchMerchantBalance<T, R> : TransformOperationBase<T, R>
        where T : FetchMerchantBalanceReq, new()
        where R : FetchMerchantBalanceRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            var merchant = MerchantDBHelper.GetMerchant(requestParameter.MerchantRefId, true);
            // The merchant's own bank wins. For an unknown merchant the request's bank is used.
            var bankId = merchant == null ? requestParameter.BankId : merchant.BankId.GetValueOrDefault();
            // With no bank the digits are GetDecimalFraction's default for no currency.
            var currency = bankId > 0 ? SysConfigurationManager.GetDefaultCurrency(bankId) : null;
            responseParameter.DecimalFraction = CurrencyManagement.GetDecimalFraction(currency == null ? null : currency.ParamValue);
            // A merchant with no shadow balance row shows 0. Math.Round sends a half to the even
            // unit, so 2.5 gives 2.
            var balance = ShadowBalanceDBHelper.GetShadowBalance((int)requestParameter.MerchantRefId);
            // the shadow balance is kept in the minor unit already (as the transactions' amounts)
            responseParameter.MerchantBalance = balance == null ? 0 : (long)Math.Round(balance.CurrentBalance);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
