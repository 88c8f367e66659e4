/*
 * Reloads in-memory state on request. When LoadMWServer is set, it re-initialises the middleware
 * server from the application's physical path and then reloads the cache. When LoadConfParam is
 * set, it reloads the configuration parameters and then resets the SMS API. AllowAnonymous returns
 * true.
 */
using System;
using Common.Message.CubeMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Manager;
using System.Web.Hosting;

namespace SOLRANEX.ConfParamaterManagement
{
    public class ReloadCaching
        : ReloadCaching<ReloadCachinRequest, ReloadCachinResponse>
    {
    }

    public class ReloadCaching<T, R> : TransformOperationBase<T, R>
        where T : ReloadCachinRequest, new()
        where R : ReloadCachinResponse, new()
    {
        public override bool AllowAnonymous
        {
            get
            {
                return true;
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            try
            {
                // The two flags are independent, so one request can do both reloads, in this
                // order, or neither.
                if (requestParameter.LoadMWServer)
                {
                    MWServer.Instance.InitMWServer(HostingEnvironment.ApplicationPhysicalPath);
                    CacheManager.Instance.Reload();
                }
                if (requestParameter.LoadConfParam)
                {
                    SysConfigurationManager.ReloadAllConfParameters();
                    ResetSmsApi();
                }

                responseParameter.Success = SuccessEnum.Successful;
            }
            catch (Exception)
            {
                responseParameter.Success = SuccessEnum.Failed;
            }
        }
    }
}
