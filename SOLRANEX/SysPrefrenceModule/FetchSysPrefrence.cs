/*
 * Exposes the generic preference fetch with its concrete request and response types.
 */
using Common.Message.SysPrefrencesMessages;

namespace SysPrefrenceModule
{
    public class FetchSysPrefrence : SOLRANEX.SysPrefrenceManagement.FetchSysPrefrence<FetchSysPrefrenceReq, FetchSysPrefrenceRes>
    {
    }
}
