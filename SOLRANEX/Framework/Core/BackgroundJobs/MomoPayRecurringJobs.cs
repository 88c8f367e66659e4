using System;
using System.Linq;
using Common.Constants;
using Framework.Manager;
using Hangfire;
using SOLRANEX.DBHelper;

namespace Framework.Core.BackgroundJobs
{
    /// <summary>
    /// The MoMo Pay jobs that Hangfire runs again and again, scheduled at the CubeServer's start: the transfer of the
    /// merchants' shares held at the OVA to their wallets, every MomoPayTransferToMerchantsSeconds (conf parameter; none
    /// or 0: not run). The status checks of the requests sent to MoMo are the poller's (MoMoPayCallBackManager).
    /// </summary>
    public static class MomoPayRecurringJobs
    {
        /// <summary>
        /// Call at each start. It re-reads the interval, so a changed parameter replaces or removes
        /// the existing job.
        /// </summary>
        public static void Schedule()
        {
            int seconds;
            // A missing or non-numeric parameter parses as 0, which removes the job.
            int.TryParse(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.MomoPayTransferToMerchantsSeconds), out seconds);
            if (seconds <= 0)
            {
                // Removal uses the same id as AddOrUpdate, so a job scheduled at an earlier start
                // is stopped.
                RecurringJob.RemoveIfExists(nameof(TransferBalancesToMerchants));
                return;
            }
            // Under 60 seconds a six-field cron with a seconds field is used. From 60 up it runs
            // in whole minutes, so 90 seconds runs every minute (90 / 60 = 1).
            RecurringJob.AddOrUpdate(nameof(TransferBalancesToMerchants), () => TransferBalancesToMerchants(),
                seconds < 60 ? string.Format("*/{0} * * * * *", seconds) : Cron.MinuteInterval(seconds / 60));
        }

        /// <summary>
        /// Transfers each merchant's shares held at the OVA (MomoPayShared.CheckIfBalanceIncrease), less its debts, the
        /// refunds of shares already transferred (MomoPayShared.CheckMerchantBalance).
        /// </summary>
        public static void TransferBalancesToMerchants()
        {
            var heldShares = MomoPayTransferAfterDeliveryStatusDbHelper.GetMomoPayTransferAfterDeliveryStatusInitialNonSettledRequests();
            // Shares with no merchant ref id are grouped under 0. Each merchant runs in its own
            // try, so one failure is logged and the others still run.
            foreach (var merchantShares in heldShares.GroupBy(s => s.MerchantRefId.GetValueOrDefault()))
            {
                try
                {
                    var merchant = MerchantDBHelper.GetMerchant(merchantShares.Key);
                    var terminal = TerminalDBHelper.GetOneDefaultTerminalByMerchantRefId(merchantShares.Key);
                    // A merchant with a refund request still in Created goes through
                    // CheckMerchantBalance. The group's latest transaction id is passed to either
                    // call.
                    if (MomoPayHoldRefundRequestDbHelper.GetByMerchantRefIdAndStatus(merchantShares.Key, RefundRequestStatus.Created).Any())
                    {
                        MomoPayShared.CheckMerchantBalance((int)merchantShares.Key, terminal.NodeId, merchantShares.Max(s => s.TransactionId), merchant.BankId);
                    }
                    else
                    {
                        MomoPayShared.CheckIfBalanceIncrease((int)merchantShares.Key, terminal.NodeId, merchantShares.Max(s => s.TransactionId), merchant.BankId);
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogException(ex);
                }
            }
        }
    }
}
