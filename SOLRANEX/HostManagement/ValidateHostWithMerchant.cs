using Common.Message.HostMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.HostManagement
{
    /// <summary>Host/ValidateHostWithMerchant: whether merchants of the bank have accounts on the host (it may then not be disabled).</summary>
    public class ValidateHostWithMerchant : ValidateHostWithMerchant<ValidateHostWithMerchantReq, ValidateHostWithMerchantRes>
    {
    }

    public class ValidateHostWithMerchant<T, R> : TransformOperationBase<T, R>
        where T : ValidateHostWithMerchantReq, new()
        where R : ValidateHostWithMerchantRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Only reports the fact; blocking the disable is up to the caller. Success is set
            // either way.
            responseParameter.isAttachedToMerchant = HostsDBHelper.IsHostAttachedToMerchant(requestParameter.BankId, requestParameter.HostRefId);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
