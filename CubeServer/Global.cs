using System;
using System.Web;
using System.Web.Hosting;
using Framework.Core;
using Hangfire;
using Hangfire.InMemory;
using SOLRANEX.BulkManager;

namespace CubeServer
{
    /// <summary>
    /// Starts the middleware: the Cube server's caches and hosts, Hangfire's background jobs on in-memory storage,
    /// the bulk workers and the MoMo callback poller.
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
            BulkWorkerProcess.Init();
        }

        protected void Application_End(object sender, EventArgs e)
        {
            backgroundJobServer?.Dispose();
        }
    }
}
