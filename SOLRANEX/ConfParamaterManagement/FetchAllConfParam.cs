/*
 * Returns every configuration parameter from the database, replacing the value of each encrypted
 * one with the default mask so stored values never leave the operation. The non-generic class only
 * fixes the request and response types, and the generic class does the work in Execute.
 */
using Common.Message.ConfParamaterMessages;
using SOLRANEX.DBHelper;
using Common.Constants;
using Framework.Core;
using Framework.Definitions;
using System.Linq;

namespace SOLRANEX.ConfParamaterManagement
{
    public class FetchAllConfParam
        : FetchAllConfParam<FetchAllConfParamReq, FetchAllConfParamRes>
    {
    }

    public class FetchAllConfParam<T, R> : TransformOperationBase<T, R>
        where T : FetchAllConfParamReq, new()
        where R : FetchAllConfParamRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.ConfParameters = ConfParamDBHelper.GetAllConfParameters();
            // A null or empty result skips masking and is still reported as successful.
            if (responseParameter.ConfParameters != null && responseParameter.ConfParameters.Any())
            {
                foreach (var c in responseParameter.ConfParameters)
                {
                    if (c.IsEncrypted)
                    {
                        c.ParamValue = MaskData.DefaultMask;
                    }
                }
            }

            responseParameter.Success = SuccessEnum.Successful;
        }
    }
}
