/*
 * Saves the fee record sent in the request through FeesDBHelper.SaveFees, after checking that one
 * was sent.
 */
using Common.Constants;
using Common.Exceptions;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TransactionManagement
{
    /// <summary>Transaction/UpdateFees: saves a bank's fee (its percentage, limits and flat fee).</summary>
    public class UpdateFees : UpdateFees<UpdateFeesReq, UpdateFeesRes>
    {
    }

    public class UpdateFees<T, R> : TransformOperationBase<T, R>
        where T : UpdateFeesReq, new()
        where R : UpdateFeesRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            // A missing fee, or one without a positive Id, is rejected as an invalid request, so
            // only a fee whose Id is above 0 reaches SaveFees.
            if (requestParameter.Fees == null || requestParameter.Fees.Id <= 0)
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            FeesDBHelper.SaveFees(requestParameter.Fees);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
