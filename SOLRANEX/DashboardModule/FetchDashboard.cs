/*
 * Exposes the dashboard operation for bank dashboards by binding the generic FetchDashboard to
 * FetchBankDashboardReq and FetchBankDashboardRes, adding no behaviour of its own.
 */
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Manager;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;
using Common.Message.DasboardMessages.Dashboard;
using Common.Message.DasboardMessages;
using DashboardModule;

namespace DashboardModule
{
    public class FetchDashboard : FetchDashboard<FetchBankDashboardReq, FetchBankDashboardRes>
    {
    }

}
