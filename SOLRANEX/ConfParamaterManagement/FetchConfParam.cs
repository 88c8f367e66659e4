/*
 * Returns one configuration parameter, looked up by Id or by ParamKey, with the value of an
 * encrypted parameter replaced by the default mask. ValidateRequest rejects a request that has an
 * Id of 0 and a blank key. Execute then chooses the lookup, and a parameter that is not found
 * leaves ConfParam null while the response still reports success.
 */
using Common.Message.ConfParamaterMessages;
using SOLRANEX.DBHelper;
using Common.Constants;
using Common.Exceptions;
using Framework.Core;
using Framework.Definitions;

namespace SOLRANEX.ConfParamaterManagement
{
    public class FetchConfParam
        : FetchConfParam<FetchConfParamReq, FetchConfParamRes>
    {
    }

    public class FetchConfParam<T, R> : TransformOperationBase<T, R>
        where T : FetchConfParamReq, new()
        where R : FetchConfParamRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            // Both conditions must hold to reject, so either a non-zero Id or a non-blank key is
            // enough to pass.
            if (requestParameter.Id == 0 && string.IsNullOrWhiteSpace(requestParameter.ParamKey))
            {
                throw new SOLRANEXSystemException(BusinessExceptionConstants.InvalidRequest);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // A positive Id takes precedence, and ParamKey is ignored even when it is also given.
            if (requestParameter.Id > 0)
            {
                responseParameter.ConfParam = ConfParamDBHelper.GetConfParameter(requestParameter.Id);
                if (responseParameter.ConfParam != null && responseParameter.ConfParam.IsEncrypted)
                {
                    responseParameter.ConfParam.ParamValue = MaskData.DefaultMask;
                }
                responseParameter.Success = SuccessEnum.Successful;
            }
            else if (!string.IsNullOrWhiteSpace(requestParameter.ParamKey))
            {
                // The first argument is 0 here, in the same position that SaveConfParam fills with
                // the converted BankId.
                responseParameter.ConfParam = ConfParamDBHelper.GetConfParameterByParamKey(0, requestParameter.ParamKey);
                if (responseParameter.ConfParam != null && responseParameter.ConfParam.IsEncrypted)
                {
                    responseParameter.ConfParam.ParamValue = MaskData.DefaultMask;
                }
                responseParameter.Success = SuccessEnum.Successful;
            }
        }
    }
}
