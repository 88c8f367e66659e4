// The Cube's Transaction operations as the portal calls them: each posts its request to the CubeServer dispatcher.
using CTMS.Constants;

namespace CommunicationHelper
{
    /// <summary>Calls the Cube's Transaction service (POST {CubeServerUrl}/Transaction/{Action}).</summary>
    public partial class BillingReportHelper : CubeHelperBase
    {
        private static readonly BillingReportHelper instance = new BillingReportHelper();

        public static BillingReportHelper Instance => instance;

        public Common.Message.TransactionMessages.FetchBillingReportRes FetchBillingReport(Common.Message.TransactionMessages.FetchBillingReportReq request)
        {
            return Post<Common.Message.TransactionMessages.FetchBillingReportRes>(Services.Transaction, TransactionServiceActions.FetchBillingReport, request);
        }
    }
}
