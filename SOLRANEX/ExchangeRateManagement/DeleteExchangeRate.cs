/*
 * Deletes one exchange rate by the Id in the request's ExRate. ValidateRequest rejects a missing
 * ExRate or a zero Id, and Execute asks ExchangeRateDBHelper to delete that row, setting Success
 * only when the helper returns true.
 */
using Framework.Core;
using Common.Message;
using Common.Exceptions;
using Common.Constants;
using SOLRANEX.DBHelper;
using Common.Message.ExchangeRatesMessages;

namespace SOLRANEX.ExchangeRateManagement
{
    public class DeleteExchangeRate : DeleteExchangeRate<DeleteExchangeRateReq, DeleteExchangeRateRes>
    {

    }

    public class DeleteExchangeRate<T, R> : TransformOperationBase<T, R> where T : DeleteExchangeRateReq, new() where R : DeleteExchangeRateRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            // The null check comes first so that ExRate.Id is never read from a null ExRate.
            if (requestParameter.ExRate == null || requestParameter.ExRate.Id == 0)
            {
                throw new SOLRANEXSystemException(BusinessExceptionConstants.InvalidRequest);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            //Deleting ExchangeRates
            if (ExchangeRateDBHelper.DeleteExchangeRates(requestParameter.ExRate.Id))
            {
                responseParameter.Success = Framework.Definitions.SuccessEnum.Success;
            }
            else
            {
                // A false result from the helper becomes a business error instead of a response
                // with Success left unset.
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.DeleteObjectError);
            }
        }
    }
}
