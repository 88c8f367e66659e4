/*
 * Finds a free merchant id inside the id range configured for a bank and returns it. The range
 * bounds are read as configuration text and parsed as decimals, and
 * MerchantDBHelper.GetNewMerchantId performs the search. SaveBulkMerchant calls this operation for
 * rows that have no merchant id.
 */
using Common.Constants;
using Common.Exceptions;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Manager;
using SOLRANEX.DBHelper;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>
    /// Merchant/GetNewMerchantId: the first merchant id of the bank's range (its conf parameters MerchantIdsRangeFrom/To)
    /// that no merchant has.
    /// </summary>
    public class GetNewMerchantId : GetNewMerchantId<GetNewMerchantIdReq, GetNewMerchantIdRes>
    {
    }

    public class GetNewMerchantId<T, R> : TransformOperationBase<T, R>
        where T : GetNewMerchantIdReq, new()
        where R : GetNewMerchantIdRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            decimal rangeFrom, rangeTo;
            // The request is rejected as InvalidRequest when the bank id is not positive or either
            // bound is missing or not a number. Because the || chain stops at the first failure,
            // the configuration is never read for bank id 0.
            if (requestParameter.BankId <= 0
                || !decimal.TryParse(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.MerchantIdsRangeFrom, requestParameter.BankId), out rangeFrom)
                || !decimal.TryParse(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.MerchantIdsRangeTo, requestParameter.BankId), out rangeTo))
            {
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
            }
            responseParameter.MerchantId = MerchantDBHelper.GetNewMerchantId(rangeFrom, rangeTo);
            // A result of zero or less from the lookup means the range has no free id left.
            if (responseParameter.MerchantId <= 0)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.MerchantIdRangeFull);
            }
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
