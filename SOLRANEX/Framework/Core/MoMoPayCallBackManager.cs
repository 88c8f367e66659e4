/*
 * Holds in memory the MoMo status checks still waiting for a result, keyed by reference id, and
 * drives them from a five-second timer. Start reloads pending rows from the database and starts
 * the timer. Each tick takes the entries whose RunTime has passed, copies their data into the
 * matching status-check request and runs that operation. A check reschedules itself through
 * ToReRunAgain, which moves RunTime forward, and any entry whose RunTime is unchanged after its
 * check is dropped.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.MoMoPayManagement;
using Common.Message.MTNRefund;
using Framework.Manager;
using SOLRANEX.DBHelper;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;

namespace Framework.Core
{
    /// <summary>
    /// Keeps the MoMo requests whose result is not known yet (PendingRequests, by reference id) and re-runs the status
    /// check of each one at its RunTime: a poller looks every few seconds for the requests that are due and runs the
    /// operation that checks their kind of call (MomoPayCallBackRequest.CallBackType). A check that is still pending
    /// reschedules itself (ToReRunAgain); one that ends removes its request.
    /// </summary>
    public static class MoMoPayCallBackManager
    {
        /// <summary>
        /// Used both as the delay before the first tick and as the period between ticks.
        /// </summary>
        private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(5);
        private static Timer poller;
        /// <summary>
        /// Set to 1 while a poll is running, so a slow poll cannot overlap the next tick.
        /// </summary>
        private static int polling;

        /// <summary>
        /// Public and mutable: status-check operations remove their own entry when they end, and
        /// the MoMo call-back searches it by transaction.
        /// </summary>
        public static ConcurrentDictionary<Guid, PendingRequest> PendingRequests = new ConcurrentDictionary<Guid, PendingRequest>();

        /// <summary>
        /// Loads the requests still pending in the database (after a restart) and starts the poller.
        /// </summary>
        public static void Start()
        {
            // A failure loading the pending rows is only logged. The poller still starts, with
            // whatever entries were added before the failure.
            try
            {
                foreach (var callBackRequest in MomoPayCallBackRequestDBHelper.GetPendingCallBackRequests())
                {
                    // Reloaded requests are due at once. TryAdd keeps any entry already present
                    // for the same id.
                    PendingRequests.TryAdd(callBackRequest.IdGuid, ToPendingRequest(callBackRequest, DateTime.Now));
                }
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex);
            }

            // Calling Start twice reloads the rows but keeps a single timer.
            if (poller == null)
            {
                poller = new Timer(_ => Poll(), null, PollInterval, PollInterval);
            }
        }

        public static void Stop()
        {
            poller?.Dispose();
            poller = null;
        }

        /// <summary>
        /// Runs the status check of referenceId again after the given number of seconds.
        /// </summary>
        public static void ToReRunAgain(Guid referenceId, int seconds)
        {
            // Zero or negative delays are raised to one second; for example, seconds = 0 runs the
            // check again about a second later rather than on the same tick.
            var runTime = DateTime.Now.AddSeconds(Math.Max(seconds, 1));
            PendingRequest pendingRequest;
            // An entry already in memory is only rescheduled, and the Poll loop then sees the
            // changed RunTime and keeps it.
            if (PendingRequests.TryGetValue(referenceId, out pendingRequest))
            {
                pendingRequest.RunTime = runTime;
                return;
            }

            // Otherwise the request is read from the database and added, so a check started
            // outside the poller can still be scheduled. An unknown id is ignored.
            var callBackRequest = MomoPayCallBackRequestDBHelper.GetMomoPayCallBackRequest(referenceId);
            if (callBackRequest != null)
            {
                PendingRequests.TryAdd(referenceId, ToPendingRequest(callBackRequest, runTime));
            }
        }

        public static void ToReRunAgain(Guid referenceId, MOMOPayRerunTypeEnum rerunType)
        {
            // The enum's numeric value is taken as the delay in seconds.
            ToReRunAgain(referenceId, (int)rerunType);
        }

        private static void Poll()
        {
            // Exchange returns the previous flag, so a tick that finds 1 returns at once and the
            // running poll carries on alone.
            if (Interlocked.Exchange(ref polling, 1) == 1)
            {
                return;
            }

            try
            {
                var now = DateTime.Now;
                // ToList takes a snapshot of the due entries, so checks may add or remove entries
                // while the loop runs.
                foreach (var due in PendingRequests.Where(p => p.Value.RunTime <= now).ToList())
                {
                    // Kept so the loop can tell afterwards whether the check rescheduled the
                    // request.
                    var runTime = due.Value.RunTime;
                    try
                    {
                        RunCheck(due.Key, due.Value);
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogException(ex);
                    }

                    // a check that neither rescheduled nor removed its request has ended with it
                    PendingRequest after;
                    // Example: an entry due at 10:00:00 whose check called ToReRunAgain(id, 10)
                    // now has a later RunTime and stays. One whose RunTime is still 10:00:00,
                    // including after a check that threw, is removed.
                    if (PendingRequests.TryGetValue(due.Key, out after) && after.RunTime == runTime)
                    {
                        PendingRequests.TryRemove(due.Key, out after);
                    }
                }
            }
            finally
            {
                // Reset in finally, so one failure does not block all later polls.
                Interlocked.Exchange(ref polling, 0);
            }
        }

        /// <summary>
        /// Runs the operation that checks a request of this call-back type.
        /// </summary>
        private static void RunCheck(Guid referenceId, PendingRequest pendingRequest)
        {
            // The stored type is an int, and each known value maps to one status-check operation
            // and its request type.
            switch ((MomoPayCallBackType)pendingRequest.CallBackType)
            {
                // TransferDiscount uses the ChkTransferFromOVAToMerchantReq request type, like
                // RefundFromMerchantToMOMO below, but runs a different operation.
                case MomoPayCallBackType.TransferDiscount:
                    new CheckTransferDiscountStatus().ExecuteOperation(Fill(new ChkTransferFromOVAToMerchantReq(), referenceId, pendingRequest));
                    break;
                case MomoPayCallBackType.Refund:
                    new MomoPayCheckRefundStatusService().ExecuteOperation(Fill(new MomoPayCheckRefundStatusReq(), referenceId, pendingRequest));
                    break;
                case MomoPayCallBackType.TransferDelivery:
                    new ChkTransferDeliveryAmountStatus().ExecuteOperation(Fill(new MomoPayCheckTransferDeliveryAmountStatusReq(), referenceId, pendingRequest));
                    break;
                case MomoPayCallBackType.TransferLogisticFees:
                    new CheckTransferLogisticStatus().ExecuteOperation(Fill(new CheckTransferLogisticReq(), referenceId, pendingRequest));
                    break;
                case MomoPayCallBackType.RetriveR2p:
                    new CheckRefundUsingR2pService().ExecuteOperation(Fill(new CheckRefundUsingR2pReq(), referenceId, pendingRequest));
                    break;
                case MomoPayCallBackType.RefundFromMerchantToMOMO:
                    new CheckTransferFromOVAToMerchantService().ExecuteOperation(Fill(new ChkTransferFromOVAToMerchantReq(), referenceId, pendingRequest));
                    break;
                case MomoPayCallBackType.TransferCommission:
                    new ChkTransferCommissionAmtStatus().ExecuteOperation(Fill(new MomoPayCheckTransferCommissionAmountStatusReq(), referenceId, pendingRequest));
                    break;
                case MomoPayCallBackType.AutoSettleCommission:
                    new Framework.core.CheckTransferAutoSettleCommission().ExecuteOperation(Fill(new CheckTransferAutoSettlementCommissionStatusReq(), referenceId, pendingRequest));
                    break;
                case MomoPayCallBackType.TransferAfterDelivery:
                    new ChkTransferStatusAfterDelivery().ExecuteOperation(Fill(new MoMoPayCheckTransferStatusAndSettleTransactionAfterDeliveryReq(), referenceId, pendingRequest));
                    break;
                case MomoPayCallBackType.R2PMerchantToOVA:
                    new MTNR2PMerchantToOVAStatusService().ExecuteOperation(Fill(new MTNR2PMerchantToOVAStatusReq(), referenceId, pendingRequest));
                    break;
                case MomoPayCallBackType.RequestToPay:
                    new MomoPayCheckStatus().ExecuteOperation(Fill(new MomoPayCheckStatusReq(), referenceId, pendingRequest));
                    break;
                case MomoPayCallBackType.RefundBalanceToCustomers:
                    new CheckRefundCustomerByTransferService().ExecuteOperation(Fill(new CheckRefundCustomerByTransferReq(), referenceId, pendingRequest));
                    break;
                // An unknown type is dropped from memory, so it is not polled again.
                default:
                    PendingRequest removed;
                    PendingRequests.TryRemove(referenceId, out removed);
                    break;
            }
        }

        /// <summary>
        /// Copies the reference id (ReferenceId or Id) and the pending request's data into the properties of the same
        /// name of a status check request.
        /// </summary>
        private static T Fill<T>(T request, Guid referenceId, PendingRequest pendingRequest)
        {
            // Properties are matched by name through reflection, so renaming a property on
            // PendingRequest or on a request stops it being copied, without any error.
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanWrite))
            {
                object value;
                // Both names receive the dictionary key, overriding any PendingRequest property of
                // the same name.
                if (property.Name == "ReferenceId" || property.Name == "Id")
                {
                    value = referenceId;
                }
                else
                {
                    var source = typeof(PendingRequest).GetProperty(property.Name);
                    if (source == null)
                    {
                        continue;
                    }

                    value = source.GetValue(pendingRequest);
                }

                var targetType = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                // A null source value leaves the target's default in place.
                if (value == null)
                {
                    continue;
                }

                // Strings accept any value through Convert.ToString. Other targets take the value
                // as is when its type fits, or through Convert.ChangeType when both sides are
                // IConvertible, e.g. an int into a long property; values matching none of these
                // are skipped.
                if (targetType == typeof(string))
                {
                    property.SetValue(request, Convert.ToString(value));
                }
                else if (targetType.IsInstanceOfType(value))
                {
                    property.SetValue(request, value);
                }
                else if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(targetType))
                {
                    property.SetValue(request, Convert.ChangeType(value, targetType));
                }
            }

            return request;
        }

        private static PendingRequest ToPendingRequest(MomoPayCallBackRequest callBackRequest, DateTime runTime)
        {
            // The host id is resolved by reference id from the current host list, and is 0 when
            // hosts are not loaded yet or no host matches.
            var host = MWServer.Instance.HostsFactory?.HostsList?.FirstOrDefault(h => h.HostRefId == callBackRequest.HostRefId);
            // The call-back type and status are stored as ints, which is why RunCheck and the
            // call-back compare them against casts.
            return new PendingRequest
            {
                RunTime = runTime,
                CallBackType = (int)callBackRequest.CallBackType,
                CallBackStatus = (int)callBackRequest.CallBackStatus,
                HostId = host != null ? host.HostID : 0,
                MerchantRefId = callBackRequest.MerchantRefId,
                TerminalNodeId = callBackRequest.TerminalNodeId,
                MobileNumber = callBackRequest.MobileNumber,
                TransactionId = callBackRequest.TransactionId,
                MasterTransactionId = callBackRequest.MasterTransactionId,
                MerchantReference = callBackRequest.MerchantReference,
                TransactionAmount = callBackRequest.TransactionAmount,
                TransactionDeliveryAmount = callBackRequest.TransactionDeliveryAmount,
                TransactionLogisticFees = callBackRequest.TransactionLogisticFees,
                TransactionCommissionAmount = callBackRequest.TransactionCommissionAmount,
                TransactionDiscountAmount = callBackRequest.TransactionDiscountAmount,
                MerchantBalance = callBackRequest.MerchantBalance,
                MerchantDebt = callBackRequest.MerchantDebt,
                MomoPayApiUser = callBackRequest.MomoPayApiUser,
                MomoPayApiPassword = callBackRequest.MomoPayApiPassword
            };
        }
    }
}
