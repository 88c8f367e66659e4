/*
 * Sends the payment requests of a bulk request-to-pay file. ValidateRequest loads the master and
 * checks its status, and Execute marks it Processing and runs SendRequests inline or as a Hangfire
 * job. SendRequests calls SendR2P.Request for each pending row with the file's merchant and
 * records the returned transaction id or the business error. It then sets the file's final status.
 * The stored status is re-read before every row so that a change made elsewhere halts the loop.
 */
using System;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Manager;
using Hangfire;
using SOLRANEX.DBHelper;

namespace SOLRANEX.MerchantManagement
{
    public class SaveBulkR2P : SaveBulkR2P<SaveBulkR2PReq, SaveBulkR2PRes>
    {
    }

    /// <summary>
    /// Sends the requests to pay of a valid, partly valid or stopped bulk request-to-pay file: a background job sends each
    /// valid row's request to the MoMo host (SendR2P) while the file is being processed (StopSaveBulkR2P ends it), then
    /// writes the rows' and the file's final status.
    /// </summary>
    public class SaveBulkR2P<T, R> : TransformOperationBase<T, R>
        where T : SaveBulkR2PReq, new()
        where R : SaveBulkR2PRes, new()
    {
        /// <summary>
        /// ValidateRequest sets this field and Execute uses it; SendRequests reloads its own copy
        /// by id.
        /// </summary>
        private BulkR2PMaster master;

        protected override void ValidateRequest(T requestParameter)
        {
            // BulkR2PMasterId is nullable, and null or a non-positive value is not looked up.
            master = requestParameter.BulkR2PMasterId > 0 ? BulkR2PMasterDBHelper.GetBulkR2PMaster(requestParameter.BulkR2PMasterId.Value) : null;
            if (master == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            }
            // PartialValid files are accepted as well as Valid and StopSend; only rows in NotSent
            // status are sent.
            if (master.Status != (int)MerchantBulkR2PMasterStatus.Valid && master.Status != (int)MerchantBulkR2PMasterStatus.PartialValid
                && master.Status != (int)MerchantBulkR2PMasterStatus.StopSend)
            {
                throw new SOLRANEXBusinessException("This file is not enabled to send, Current status " + (MerchantBulkR2PMasterStatus)master.Status);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            master.Status = (int)MerchantBulkR2PMasterStatus.Processing;
            master.UpdateDate = DateTime.Now;
            BulkR2PMasterDBHelper.SaveBulkR2PMaster(master);
            long id = master.Id;
            if (IsBackgroundTask)
            {
                SendRequests(id);
            }
            else
            {
                // Only the id is captured, so the job reloads the master and rows from the
                // database when it runs.
                BackgroundJob.Enqueue(() => SendRequests(id));
            }
            responseParameter.Success = SuccessEnum.Success;
        }

        /// <summary>Sends the request to pay of each valid row not sent yet while the file is being processed.</summary>
        public static void SendRequests(long bulkR2PMasterId)
        {
            var master = BulkR2PMasterDBHelper.GetBulkR2PMaster(bulkR2PMasterId);
            var details = BulkR2PDetailsDBHelper.GetBulkR2PDetails(master.Id);
            try
            {
                // The merchant is read once and passed to every request of the file.
                var merchant = MerchantDBHelper.GetMerchant(master.MerchantRefId);
                // Rows already recorded as Sent or Error are not NotSent, so a resumed file does
                // not send them again.
                foreach (var detail in details.Where(d => d.RecordStatus == (int)MerchantBulkR2PDetailsStatus.NotSent))
                {
                    if (BulkR2PMasterDBHelper.GetBulkR2PMaster(master.Id).Status != (int)MerchantBulkR2PMasterStatus.Processing)
                    {
                        return;
                    }
                    try
                    {
                        // The reference is built from the file id and row number; for example,
                        // file 15 row 3 gives R2P-15-3.
                        detail.TransactionId = SendR2P.Request(merchant, null, detail.ReceiverId, detail.TransactionAmount, "R2P-" + master.Id + "-" + detail.RowNum);
                        detail.RecordStatus = (int)MerchantBulkR2PDetailsStatus.Sent;
                        detail.InsertionMessage = "Sent.";
                    }
                    catch (SOLRANEXBusinessException ex)
                    {
                        // Only business errors are recorded on the row, and the loop goes on. Any
                        // other exception leaves this row NotSent, escapes to the outer catch and
                        // marks the whole file Error.
                        detail.RecordStatus = (int)MerchantBulkR2PDetailsStatus.Error;
                        detail.InsertionMessage = ex.Message;
                    }
                    detail.UpdateDate = DateTime.Now;
                    // Each row is saved as soon as it is handled, so rows already sent stay
                    // recorded if a later one fails.
                    BulkR2PDetailsDBHelper.SaveBulkR2PDetails(detail);
                }
                // Any row not Sent, whatever its status, keeps the file from Sent. For example, 20
                // rows with 20 sent give Sent, 12 sent give SentWithError, and none give Error.
                var sent = details.Count(d => d.RecordStatus == (int)MerchantBulkR2PDetailsStatus.Sent);
                master.Status = (int)(sent == details.Count ? MerchantBulkR2PMasterStatus.Sent : sent > 0 ? MerchantBulkR2PMasterStatus.SentWithError : MerchantBulkR2PMasterStatus.Error);
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, 0);
                master.Status = (int)MerchantBulkR2PMasterStatus.Error;
            }
            master.UpdateDate = DateTime.Now;
            // ExecutionTime is set to the same moment as UpdateDate, also when the run ends in
            // Error.
            master.ExecutionTime = master.UpdateDate;
            BulkR2PMasterDBHelper.SaveBulkR2PMaster(master);
        }
    }
}
