using Framework.Core;
using Common.Constants;
using Common.Exceptions;
using Common.Message;
using SOLRANEX.DBHelper;
using Common.Message.ExchangeRatesMessages;

namespace SOLRANEX.ExchangeRateManagement
{
    public class SaveExchangeRate : SaveExchangeRate<SaveExchangeRateReq, SaveExchangeRateRes>
    {
    }

    public class SaveExchangeRate<T, R> : TransformOperationBase<T, R> where T : SaveExchangeRateReq, new() where R : SaveExchangeRateRes, new()
    {
        /// <summary>
        /// No request validation is done here. ExRate is passed to the save as it is, and the
        /// returned id goes into the response.
        /// </summary>
        protected override void Execute(T requestParameter, R responseParameter)
        {
            //Irrespective of the fields in the Request it should return the saved exchange rate id in the response.
            responseParameter.ExRateId = ExchangeRateDBHelper.SaveExchangeRate(requestParameter.ExRate);

            responseParameter.Success = Framework.Definitions.SuccessEnum.Success;
        }
    }
}
