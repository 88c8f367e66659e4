using System;
using System.Web;
using System.Web.Hosting;
using Framework.Core;
using Framework.Core.BackgroundJobs;
using Hangfire;
using Hangfire.InMemory;
using SOLRANEX.BulkManager;

namespace CubeServer
{
    /// <summary>
    /// Starts the middleware: the Cube server's caches and hosts, Hangfire's background jobs on in-memory storage,
    /// the bulk workers, the MoMo callback poller and the MoMo recurring jobs.
    /// MonoTransactionScope lets the TransactionScope blocks of the operations end cleanly on Mono.
    /// </summary>
    public class Global : HttpApplication
    {
        private static BackgroundJobServer backgroundJobServer;

        protected void Application_Start(object sender, EventArgs e)
        {
            SOLRANEX.Data.MonoTransactionScope.Enable();
            MWServer.Instance.InitMWServer(HostingEnvironment.ApplicationPhysicalPath);
            MoMoPayCallBackManager.Start();
            GlobalConfiguration.Configuration.UseInMemoryStorage();
            backgroundJobServer = new BackgroundJobServer();
            MomoPayRecurringJobs.Schedule();
            BulkWorkerProcess.Init();
        }

        protected void Application_End(object sender, EventArgs e)
        {
            backgroundJobServer?.Dispose();
        }
    }
}
