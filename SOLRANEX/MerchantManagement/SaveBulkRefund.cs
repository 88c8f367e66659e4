/*
 * Sends the refunds of a bulk refund file. ValidateRequest loads the master and checks its status,
 * and Execute marks it Processing and runs SendRefunds inline or as a Hangfire job. SendRefunds
 * hands each NotSent row to SendRefund. SendRefund validates the row again with
 * ValidateBulkRefund.ValidateRow and then sends an ExecuteTransaction refund for the original
 * transaction. Each row ends Sent with the refund's system reference or Error with a message, and
 * the file's status comes from the count of Sent rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Manager;
using Hangfire;
using Newtonsoft.Json.Linq;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;

namespace SOLRANEX.MerchantManagement
{
    public class SaveBulkRefund : SaveBulkRefund<SaveBulkRefundReq, SaveBulkRefundRes>
    {
    }

    /// <summary>
    /// Sends the refunds of a valid, partly valid or stopped bulk refund file: a background job refunds each valid row's
    /// transaction through the Cube's transaction path (a refund to the transaction's host, as the terminal would send it)
    /// while the file is being processed (StopSaveBulkRefund ends it), then writes the rows' and the file's final status.
    /// </summary>
    public class SaveBulkRefund<T, R> : TransformOperationBase<T, R>
        where T : SaveBulkRefundReq, new()
        where R : SaveBulkRefundRes, new()
    {
        /// <summary>
        /// ValidateRequest sets this field and Execute uses it; SendRefunds reloads its own copy by
        /// id.
        /// </summary>
        private BulkRefundMaster master;

        protected override void ValidateRequest(T requestParameter)
        {
            // Ids of 0 or less are not looked up.
            master = requestParameter.BulkRefundMasterId > 0 ? BulkRefundMasterDBHelper.GetBulkRefundMaster(requestParameter.BulkRefundMasterId) : null;
            if (master == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            }
            // Valid, PartialValid and ExecutionStoped files may start; a file already Processing
            // fails this check.
            if (master.Status != (int)BulkRefundStatusEnum.Valid && master.Status != (int)BulkRefundStatusEnum.PartialValid
                && master.Status != (int)BulkRefundStatusEnum.ExecutionStoped)
            {
                throw new SOLRANEXBusinessException("This file is not enabled to send, Current status " + (BulkRefundStatusEnum)master.Status);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            master.Status = (int)BulkRefundStatusEnum.Processing;
            master.UpdateDate = DateTime.Now;
            // Processing is stored before SendRefunds starts, because SendRefunds stops at once on
            // any other stored status.
            BulkRefundMasterDBHelper.SaveBulkRefundMaster(master);
            long id = master.Id;
            // The starting user's id travels with the job and is set as RefundUserCreatorId on
            // each refund.
            var userId = requestParameter.CurrentUserId;
            if (IsBackgroundTask)
            {
                SendRefunds(id, userId);
            }
            else
            {
                // Only the id and user id are captured, so the job reloads the master and rows
                // when it runs.
                BackgroundJob.Enqueue(() => SendRefunds(id, userId));
            }
            responseParameter.Success = SuccessEnum.Success;
        }

        /// <summary>Refunds the transaction of each valid row not sent yet while the file is being processed.</summary>
        public static void SendRefunds(long bulkRefundMasterId, int? userId)
        {
            var master = BulkRefundMasterDBHelper.GetBulkRefundMaster(bulkRefundMasterId);
            // The rows are loaded once. SendRefund updates their Status on these same objects, and
            // the final count below relies on that.
            var details = BulkRefundDetailsDBHelper.GetBulkRefundDetails(null, master.Id);
            try
            {
                // Only NotSent rows are handled, so a resumed file skips rows already Sent or in
                // Error.
                foreach (var detail in details.Where(d => d.Status == (int)BulkRefundDetailesStatusEnum.NotSent))
                {
                    // The master is re-read before each row. The return leaves the status that was
                    // set elsewhere and skips the final write.
                    if (BulkRefundMasterDBHelper.GetBulkRefundMaster(master.Id).Status != (int)BulkRefundStatusEnum.Processing)
                    {
                        return;
                    }
                    SendRefund(detail, master, userId);
                }
                var sent = details.Count(d => d.Status == (int)BulkRefundDetailesStatusEnum.Sent);
                // For example, 8 rows with 8 sent give Sent, 3 sent give Sent_With_Error, and none
                // give Error; any row not Sent keeps the file from Sent.
                master.Status = (int)(sent == details.Count ? BulkRefundStatusEnum.Sent : sent > 0 ? BulkRefundStatusEnum.Sent_With_Error : BulkRefundStatusEnum.Error);
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, 0);
                // Any exception stops the remaining rows and marks the file Error; rows already
                // handled keep the status saved for them.
                master.Status = (int)BulkRefundStatusEnum.Error;
            }
            master.UpdateDate = DateTime.Now;
            BulkRefundMasterDBHelper.SaveBulkRefundMaster(master);
        }

        private static void SendRefund(BulkRefundDetails detail, BulkRefundMaster master, int? userId)
        {
            TransactionData original;
            decimal minorAmount;
            // The stored row is rebuilt in the JSON shape that ValidateRow reads, with the amount
            // turned back into text, so the same checks run again at send time.
            var row = new JObject { ["SystemReference"] = detail.SystemReference, ["TransactionAmount"] = detail.TransactionAmount.ToString(), ["RefundReason"] = detail.RefundReason };
            // A null message lets the refund go ahead. In that case ValidateRow also returns the
            // original transaction and the amount in minor units used below.
            var message = ValidateBulkRefund.ValidateRow(row, master.BankId.GetValueOrDefault(), new HashSet<string>(), out original, out minorAmount);
            if (message == null)
            {
                // When a stored track 2 is present it is decrypted, and the PAN is the digits
                // before its '=' separator; otherwise the stored card number is used.
                var track2 = string.IsNullOrWhiteSpace(original.EncryptedTrach2) ? null : RC4DataEncryption.DecryptData(original.EncryptedTrach2);
                // Without a host reference the refund is sent with HostID 0.
                var host = original.HostRefId.HasValue ? HostsDBHelper.GetHost(original.HostRefId.Value) : null;
                // The refund is sent as a manual-entry terminal transaction with the original's
                // terminal and merchant ids, a yyMMddHHmmss local time and a random 6-digit trace
                // number, so 42 becomes 000042. The minor amount is cast to a whole number.
                var refund = new ExecuteTransaction { AllowAnonymous = true }.ExecuteOperation(new ExecuteTransactionReq
                {
                    PAN = track2 != null ? track2.Split('=')[0] : original.CardNo,
                    Track2Data = track2,
                    AmountTrxn = ((long)minorAmount).ToString(),
                    DateTimeLocalTrxn = DateTime.Now.ToString("yyMMddHHmmss"),
                    CardAcceptorTerminalID = original.TerminalId.ToString("0"),
                    CardAcceptorIDcode = original.MerchantId.GetValueOrDefault().ToString("0"),
                    SystemTraceNr = new Random().Next(0, 999999).ToString("D6"),
                    CurrencyCodeTrxn = original.CurrencyId.GetValueOrDefault().ToString(),
                    HostID = host == null ? 0 : (int)host.HostId,
                    ProcessingCode = MiGSConstants.refundPC,
                    POSEntryMode = MwServerConstants.ManualEntryMode,
                    MessageTypeID = MiGSConstants.MTID,
                    IsWebRequest = true,
                    OriginalTransactionId = original.ID,
                    TransactionNo = original.ExternalReceiptNo,
                    RefundReason = detail.RefundReason,
                    RefundSource = (int)TransactionRefundSourceLookup.BulkRefund,
                    RefundUserCreatorId = userId
                });
                // Only the success action code counts. Any other code becomes the row's error; for
                // example, code 51 with no message gives "The host refused the refund (51)."
                if (refund.ActionCode == MiGSConstants.SuccessActionCode)
                {
                    // The refund's system reference is kept on the row as its external transaction
                    // id.
                    detail.ExternalTxnId = refund.SystemReference.ToString();
                }
                else
                {
                    message = string.Format("The host refused the refund ({0}{1}).", refund.ActionCode, string.IsNullOrWhiteSpace(refund.Message) ? string.Empty : ": " + refund.Message);
                }
            }
            // A null message means both the validation and the host accepted the refund.
            detail.Status = (int)(message == null ? BulkRefundDetailesStatusEnum.Sent : BulkRefundDetailesStatusEnum.Error);
            detail.Message = message ?? "Refunded.";
            detail.UpdateDate = DateTime.Now;
            BulkRefundDetailsDBHelper.SaveBulkRefundDetails(detail);
        }
    }
}
