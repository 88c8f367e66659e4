using System.Collections.Generic;
using Common.DbPropertyLayer;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Manager;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TransactionManagement
{
    /// <summary>
    /// Transaction/FetchFees: the bank's fees of a category (TypeId), or the one fee of the Id; the system's fees of the
    /// bank when IsSystem. DecimalFraction: the digits of the bank's default currency.
    /// </summary>
    public class FetchFees : FetchFees<FetchFeesReq, FetchFeesRes>
    {
    }

    public class FetchFees<T, R> : TransformOperationBase<T, R>
        where T : FetchFeesReq, new()
        where R : FetchFeesRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // A positive Id asks for that one fee. When it is not found the result is an empty
            // list, not null.
            if (requestParameter.Id > 0)
            {
                var fees = FeesDBHelper.GetFees(requestParameter.Id, requestParameter.BankId, requestParameter.IsSystem);
                responseParameter.ListFees = fees == null ? new List<FeesViewModel>() : new List<FeesViewModel> { fees };
            }
            else
            {
                responseParameter.ListFees = FeesDBHelper.GetFeesByBankId(requestParameter.BankId, requestParameter.TypeId, requestParameter.IsSystem);
            }
            // Without a bank, the digits are GetDecimalFraction's default for no currency.
            responseParameter.DecimalFraction = requestParameter.BankId.HasValue
                ? CurrencyManagement.GetDecimalFraction(SysConfigurationManager.GetDefaultCurrency(requestParameter.BankId.Value)?.ParamValue)
                : CurrencyManagement.GetDecimalFraction((int?)null);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
