/*
 * Returns every exchange rate. Execute fills the response list straight from
 * ExchangeRateDBHelper.GetAllExchangeRates, reads no request fields and adds no validation, then
 * marks the response successful.
 */
using Framework.Core;
using Common.Message;
using SOLRANEX.DBHelper;
using Common.Message.ExchangeRatesMessages;

namespace SOLRANEX.ExchangeRateManagement
{
    public class FetchAllExchangeRate : FetchAllExchangeRate<FetchAllExchangeRateReq, FetchAllExchangeRateRes>
    {
    }

    public class FetchAllExchangeRate<T, R> : TransformOperationBase<T, R> where T : FetchAllExchangeRateReq, new() where R : FetchAllExchangeRateRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            //Fetching All Exchange Rates
            responseParameter.ExchangeRates = ExchangeRateDBHelper.GetAllExchangeRates();
            // Success is set whenever the helper call returns without throwing.
            responseParameter.Success = Framework.Definitions.SuccessEnum.Success;
        }
    }
}
