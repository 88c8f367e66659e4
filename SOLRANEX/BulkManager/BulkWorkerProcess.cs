/*
 * Runs three endless background polling loops that drain queued bulk jobs: one validates and saves
 * bulk terminal batches, one approves bulk merchant batches, and one approves bulk merchant edits.
 * Init starts each loop once on a thread-pool task and keeps its task in a static field. Each pass
 * reads the queue through BulkActionsDBHelper, runs the matching operation with background and
 * anonymous flags set, sleeps one minute, then writes the pass's trace to the loop's own log
 * category. The terminal and merchant loops act only inside a daily hour window that is read from
 * system configuration on every pass, while the edit loop acts at any hour.
 */
using Common.Constants;
using Framework.Core;
using Framework.Manager;
using SOLRANEX.ApprovalPipelineManagement;
using SOLRANEX.DBHelper;
using SOLRANEX.TerminalManagement;
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SOLRANEX.BulkManager
{
    public static class BulkWorkerProcess
    {
        /// <summary>
        /// Each field holds a started worker; null means that worker has not been started. The
        /// fields are assigned only in Init and never set back to null, so a worker whose loop has
        /// ended is not started again.
        /// </summary>
        private static Task _terminalTask;
        private static Task _approvalTask;
        private static Task _editApprovalTask;
        /// <summary>
        /// Starts whichever workers are not yet running, so calling this again does not start
        /// duplicate loops. Each loop handles its own exceptions, and anything thrown inside a task
        /// is stored on that task rather than raised here.
        /// </summary>
        public static void Init()
        {
            try
            {
                if (_terminalTask == null)
                {
                    _terminalTask = Task.Run(() => StartTerminal());
                }
                if (_approvalTask == null)
                {
                    _approvalTask = Task.Run(() => StartMerchant());
                }
                if (_editApprovalTask == null)
                {
                    _editApprovalTask = Task.Run(() => StartEditMerchant());
                }
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, 0);
            }
        }
        /// <summary>
        /// Worker for bulk terminal batches: inside the hour window, each queued terminal batch is
        /// validated and then saved, and the loop then waits a minute before polling again.
        /// </summary>
        private static void StartTerminal()
        {
            // Trace text builds up across one pass and is written and cleared after the delay or
            // in a catch block, so each log entry covers one pass.
            StringBuilder msg = new StringBuilder();
            bool isProcessing = false;
            msg.AppendLine($"--- Init Start: Date {DateTime.Now}");
            while (true)
            {
                try
                {
                    msg.AppendLine($"--- Start Fetching Bulk Configuration Date: Date {DateTime.Now}");
                    // The window is read again on every pass, so a change to the configured hours
                    // takes effect within about a minute without a restart.
                    string startHour = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.BulkHourStart);
                    string endHour = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.BulkHourEnd);
                    msg.AppendLine($"--- End Fetching Bulk Configuration Date: Start {startHour} End {endHour} Date {DateTime.Now}");
                    int hourStart, hourEnd;
                    // A missing or non-numeric value leaves the hour at 0, because TryParse sets
                    // its out value to 0 when parsing fails.
                    int.TryParse(startHour, out hourStart);
                    int.TryParse(endHour, out hourEnd);
                    // Set before fetching and cleared after the batch or in either catch block, so
                    // a failed pass does not leave later passes skipped.
                    if (!isProcessing)
                    {
                        // Both bounds are inclusive and compared on the same day: with start 8 and
                        // end 18, work happens from 08:00 through 18:59.
                        if (DateTime.Now.Hour >= hourStart)
                        {
                            if (DateTime.Now.Hour <= hourEnd)
                            {
                                msg.AppendLine($"--- Start Fetching InQueued Bulks: Date {DateTime.Now}");
                                isProcessing = true;
                                // The terminal loop fetches with (false, 2), the merchant loop
                                // with (false, 1) and the edit loop with (true, 1); the three
                                // fetches differ only in these arguments.
                                var bulkActions = BulkActionsDBHelper.GetInQueuedBulkActions(false, 2);
                                msg.AppendLine($"--- End Fetching InQueued Bulks: Date {DateTime.Now}");
                                // Only entries that carry a terminal master id are handled by this
                                // loop.
                                if (bulkActions.Any(x => x.BulkTerminalMasterId.HasValue))
                                {
                                    foreach (var itemBulk in bulkActions.Where(x => x.BulkTerminalMasterId.HasValue))
                                    {
                                        // The window is checked again for every item, so once the
                                        // end hour passes, the remaining items of this batch are
                                        // skipped and the loop goes on to the delay.
                                        if (DateTime.Now.Hour <= hourEnd)
                                        {
                                            msg.AppendLine($"--- Start Processing Bulk: Id {itemBulk.BulkTerminalMasterId} Date {DateTime.Now}");
                                            if (itemBulk.BulkTerminalMasterId.HasValue)
                                            {
                                                msg.AppendLine($"--- Start Validating Bulk: Id {itemBulk.BulkTerminalMasterId} Date {DateTime.Now}");
                                                ValidateBulkTerminal validateTerminal = new ValidateBulkTerminal();
                                                // Both operations run with these two flags set,
                                                // since this call comes from a background thread
                                                // rather than from a user request.
                                                validateTerminal.IsBackgroundTask = true;
                                                validateTerminal.AllowAnonymous = true;
                                                // Validation runs before the save for the same
                                                // master id; the nullable id is passed as is here,
                                                // while the save below uses .Value, which the
                                                // HasValue filter guarantees.
                                                validateTerminal.ExecuteOperation(new Common.Message.TerminalMessages.ValidateBulkTerminalReq
                                                {
                                                    BulkTerminalMasterId = itemBulk.BulkTerminalMasterId
                                                });
                                                msg.AppendLine($"--- End Validating Bulk: Id {itemBulk.BulkTerminalMasterId} Date {DateTime.Now}");
                                                msg.AppendLine($"--- Start Saving Bulk: Id {itemBulk.BulkTerminalMasterId} Date {DateTime.Now}");
                                                SaveBulkTerminal saveTerminal = new SaveBulkTerminal();
                                                saveTerminal.IsBackgroundTask = true;
                                                saveTerminal.AllowAnonymous = true;
                                                saveTerminal.ExecuteOperation(new Common.Message.TerminalMessages.SaveBulkTerminalReq
                                                {
                                                    BulkTerminalMasterId = itemBulk.BulkTerminalMasterId.Value
                                                });
                                                msg.AppendLine($"--- End Saving Bulk: Id {itemBulk.BulkTerminalMasterId} Date {DateTime.Now}");
                                            }
                                            msg.AppendLine($"--- End Processing Bulk: Id {itemBulk.BulkTerminalMasterId} Date {DateTime.Now}");
                                        }
                                    }
                                }
                                // Cleared on the normal path so the next pass, a minute later, can
                                // fetch again.
                                isProcessing = false;
                            }
                        }
                    }
                    msg.AppendLine($"--- Start Delay: Date {DateTime.Now}");
                    // The one-minute sleep comes before the log write, so the trace written also
                    // records the delay.
                    Thread.Sleep(TimeSpan.FromMinutes(1));
                    msg.AppendLine($"--- End Delay: Date {DateTime.Now}");
                    LogManager.LogMessage(msg, "BulkTerminal");
                    msg.Clear();
                }
                catch (ThreadAbortException te)
                {
                    // ThreadAbortException is caught before the general handler because it derives
                    // from Exception; here the trace is flushed and the loop exits, which ends
                    // this worker.
                    LogManager.LogException("Bulk Terminal Worker Process Exception", te);
                    msg.AppendLine($"--- Exception: {te.Message} Date {DateTime.Now}");
                    LogManager.LogMessage(msg, "BulkTerminal");
                    msg.Clear();
                    isProcessing = false;
                    break;
                }
                catch (Exception ex)
                {
                    // Any other failure is logged with the trace built so far, and the loop pauses
                    // ten seconds before trying again, so an error that repeats is retried about
                    // every ten seconds rather than in a tight loop.
                    LogManager.LogException("Bulk Terminal Worker Process Exception", ex);
                    msg.AppendLine($"--- Exception: {ex.Message} Date {DateTime.Now}");
                    LogManager.LogMessage(msg, "BulkTerminal");
                    msg.Clear();
                    isProcessing = false;
                    Thread.Sleep(TimeSpan.FromSeconds(10));
                }
            }
        }

        /// <summary>
        /// Worker for bulk merchant approvals: it uses the same hour window and pass structure as
        /// the terminal worker, but for each queued entry with an approval master id it runs one
        /// approval operation.
        /// </summary>
        private static void StartMerchant()
        {
            StringBuilder msg = new StringBuilder();
            bool isProcessing = false;
            msg.AppendLine($"--- Init Start: Date {DateTime.Now}");
            while (true)
            {
                try
                {
                    msg.AppendLine($"--- Start Fetching Bulk Configuration Date: Date {DateTime.Now}");
                    string startHour = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.BulkHourStart);
                    string endHour = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.BulkHourEnd);
                    msg.AppendLine($"--- End Fetching Bulk Configuration Date: Start {startHour} End {endHour} Date {DateTime.Now}");
                    int hourStart, hourEnd;
                    int.TryParse(startHour, out hourStart);
                    int.TryParse(endHour, out hourEnd);
                    if (!isProcessing)
                    {
                        if (DateTime.Now.Hour >= hourStart)
                        {
                            if (DateTime.Now.Hour <= hourEnd)
                            {
                                msg.AppendLine($"--- Start Fetching InQueued Bulks: Date {DateTime.Now}");
                                isProcessing = true;
                                var bulkActions = BulkActionsDBHelper.GetInQueuedBulkActions(false, 1);
                                msg.AppendLine($"--- End Fetching InQueued Bulks: Date {DateTime.Now}");
                                // Entries without an approval master id are left to other code;
                                // only those that have one are approved here.
                                if (bulkActions.Any(x => x.BulkApprovalMasterId.HasValue))
                                {
                                    foreach (var itemBulk in bulkActions.Where(x => x.BulkApprovalMasterId.HasValue))
                                    {
                                        // As in the terminal loop, items reached after the end
                                        // hour are skipped until the next pass falls inside the
                                        // window.
                                        if (DateTime.Now.Hour <= hourEnd)
                                        {
                                            msg.AppendLine($"--- Start Processing Bulk: Id {itemBulk.BulkApprovalMasterId} Date {DateTime.Now}");
                                            if (itemBulk.BulkApprovalMasterId.HasValue)
                                            {
                                                msg.AppendLine($"--- Start Approving Bulk: Id {itemBulk.BulkTerminalMasterId} Date {DateTime.Now}");
                                                SaveBulkApprovalPipeline approval = new SaveBulkApprovalPipeline();
                                                approval.IsBackgroundTask = true;
                                                approval.AllowAnonymous = true;
                                                // The request sets status 1 and marks itself as
                                                // coming from the worker process; this same request
                                                // shape is used by the edit loop.
                                                approval.ExecuteOperation(new Common.Message.ApprovalPipelineMessages.SaveBulkApprovalReq
                                                {
                                                    BulkApprovalMasterId = itemBulk.BulkApprovalMasterId.Value,
                                                    BulkStatus = 1,
                                                    IsFromWorkProcess = true
                                                });
                                                msg.AppendLine($"--- End Approving Bulk: Id {itemBulk.BulkTerminalMasterId} Date {DateTime.Now}");
                                            }
                                            msg.AppendLine($"--- End Processing Bulk: Id {itemBulk.BulkApprovalMasterId} Date {DateTime.Now}");
                                        }
                                    }
                                }
                                isProcessing = false;
                            }
                        }
                    }
                    msg.AppendLine($"--- Start Delay: Date {DateTime.Now}");
                    Thread.Sleep(TimeSpan.FromMinutes(1));
                    msg.AppendLine($"--- End Delay: Date {DateTime.Now}");
                    // Merchant approval traces go to their own log category, apart from the
                    // terminal and edit traces.
                    LogManager.LogMessage(msg, "BulkApproval");
                    msg.Clear();
                }
                catch (ThreadAbortException te)
                {
                    LogManager.LogException("Bulk Merchant Worker Process Exception", te);
                    msg.AppendLine($"--- Exception: {te.Message} Date {DateTime.Now}");
                    LogManager.LogMessage(msg, "BulkApproval");
                    msg.Clear();
                    isProcessing = false;
                    break;
                }
                catch (Exception ex)
                {
                    LogManager.LogException("Bulk Merchant Worker Process Exception", ex);
                    msg.AppendLine($"--- Exception: {ex.Message} Date {DateTime.Now}");
                    LogManager.LogMessage(msg, "BulkApproval");
                    msg.Clear();
                    isProcessing = false;
                    Thread.Sleep(TimeSpan.FromSeconds(10));
                }
            }
        }

        /// <summary>
        /// Worker for bulk merchant edit approvals: unlike the other two loops it reads no hour
        /// configuration, so it polls and approves once a minute at any hour.
        /// </summary>
        private static void StartEditMerchant()
        {
            StringBuilder msg = new StringBuilder();
            bool isProcessing = false;
            msg.AppendLine($"--- Init Start: Date {DateTime.Now}");
            while (true)
            {
                try
                {
                    // No window check comes before the fetch, so a pass runs as soon as the
                    // previous delay ends.
                    if (!isProcessing)
                    {
                        msg.AppendLine($"--- Start Fetching InQueued Bulks: Date {DateTime.Now}");
                        isProcessing = true;
                        // The first argument is true here, while both other loops pass false.
                        var bulkActions = BulkActionsDBHelper.GetInQueuedBulkActions(true, 1);
                        msg.AppendLine($"--- End Fetching InQueued Bulks: Date {DateTime.Now}");
                        if (bulkActions.Any(x => x.BulkApprovalMasterId.HasValue))
                        {
                            foreach (var itemBulk in bulkActions.Where(x => x.BulkApprovalMasterId.HasValue))
                            {
                                msg.AppendLine($"--- Start Processing Bulk: Id {itemBulk.BulkApprovalMasterId} Date {DateTime.Now}");
                                if (itemBulk.BulkApprovalMasterId.HasValue)
                                {
                                    msg.AppendLine($"--- Start Approving Bulk: Id {itemBulk.BulkTerminalMasterId} Date {DateTime.Now}");
                                    SaveBulkApprovalPipeline approval = new SaveBulkApprovalPipeline();
                                    approval.IsBackgroundTask = true;
                                    approval.AllowAnonymous = true;
                                    // Each entry gets its own approval operation object, run one
                                    // after another on this thread.
                                    approval.ExecuteOperation(new Common.Message.ApprovalPipelineMessages.SaveBulkApprovalReq
                                    {
                                        BulkApprovalMasterId = itemBulk.BulkApprovalMasterId.Value,
                                        BulkStatus = 1,
                                        IsFromWorkProcess = true
                                    });
                                    msg.AppendLine($"--- End Approving Bulk: Id {itemBulk.BulkTerminalMasterId} Date {DateTime.Now}");
                                }
                                msg.AppendLine($"--- End Processing Bulk: Id {itemBulk.BulkApprovalMasterId} Date {DateTime.Now}");
                            }
                        }
                        isProcessing = false;
                    }
                    msg.AppendLine($"--- Start Delay: Date {DateTime.Now}");
                    // The same one-minute wait paces this loop, so entries queued just after a
                    // fetch wait at most about a minute for the next pass.
                    Thread.Sleep(TimeSpan.FromMinutes(1));
                    msg.AppendLine($"--- End Delay: Date {DateTime.Now}");
                    LogManager.LogMessage(msg, "BulkEditApproval");
                    msg.Clear();
                }
                catch (ThreadAbortException te)
                {
                    LogManager.LogException("Bulk Edit Merchant Worker Process Exception", te);
                    msg.AppendLine($"--- Exception: {te.Message} Date {DateTime.Now}");
                    LogManager.LogMessage(msg, "BulkEditApproval");
                    msg.Clear();
                    isProcessing = false;
                    break;
                }
                catch (Exception ex)
                {
                    // Failures here are logged under the edit category and retried after ten
                    // seconds, just as in the other two loops.
                    LogManager.LogException("Bulk Edit Merchant Worker Process Exception", ex);
                    msg.AppendLine($"--- Exception: {ex.Message} Date {DateTime.Now}");
                    LogManager.LogMessage(msg, "BulkEditApproval");
                    msg.Clear();
                    isProcessing = false;
                    Thread.Sleep(TimeSpan.FromSeconds(10));
                }
            }
        }
    }
}
