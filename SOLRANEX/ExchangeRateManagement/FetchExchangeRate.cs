/*
 * Looks up a single exchange rate by numeric Id or by currency code. ValidateRequest requires at
 * least one of the two. Execute uses the Id when it is positive, even if a code is also given, and
 * otherwise uses the code, putting the record found into ExRate.
 */
using Framework.Core;
using Common.Constants;
using Common.Exceptions;
using Common.Message;
using SOLRANEX.DBHelper;
using Common.Message.ExchangeRatesMessages;
using SOLRANEX.Utilities;

namespace SOLRANEX.ExchangeRateManagement
{
    public class FetchExchangeRate : FetchExchangeRate<FetchExchangeRateReq, FetchExchangeRateRes>
    {
    }

    public class FetchExchangeRate<T, R> : TransformOperationBase<T, R> where T : FetchExchangeRateReq, new() where R : FetchExchangeRateRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            // Only an Id of 0 together with a null or empty code is rejected. For example, Id 0
            // with code "USD" passes and is looked up by code.
            if (requestParameter.Id == 0 && string.IsNullOrEmpty(requestParameter.CurrencyCode))
            {
                throw new SOLRANEXSystemException(BusinessExceptionConstants.InvalidRequest);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // A negative Id passes validation but is not positive, so it falls through to the
            // currency-code lookup.
            if (requestParameter.Id > 0)
            {
                //Fetching the ExchangeRate on the based on Id
                responseParameter.ExRate = ExchangeRateDBHelper.GetExchangeRate(requestParameter.Id);

                responseParameter.Success = Framework.Definitions.SuccessEnum.Success;
            }
            else
            {
                //Fetching the ExchangeRate on the based on CurrencyCode
                responseParameter.ExRate = ExchangeRateDBHelper.GetExchangeRateByCurrCode(requestParameter.CurrencyCode);
                responseParameter.Success = Framework.Definitions.SuccessEnum.Success;
            }

        }
    }
}
