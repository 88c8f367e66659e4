/*
 * Declares the MDR template fetch operation on TransformOperationBase and binds it to
 * FetchMDRTemplateReq and FetchMDRTemplateRes through the non-generic subclass.
 */
using Common.Message.BankMessages;
using Framework.Core;
using SOLRANEX.DBHelper;

namespace SOLRANEX.BankManagement
{
    public class FetchMDRTemplate : FetchMDRTemplate<FetchMDRTemplateReq, FetchMDRTemplateRes>
    {
    }
    public class FetchMDRTemplate<T, R> : TransformOperationBase<T, R> where T : FetchMDRTemplateReq, new() where R : FetchMDRTemplateRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
        }
    }
}
