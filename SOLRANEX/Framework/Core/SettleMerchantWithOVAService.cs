using Common.Message.MoMoPayManagement;
using Framework.Core.BackgroundJobs;
using Framework.Manager;
using Hangfire;
using Newtonsoft.Json;
using System;

namespace Framework.Core
{
    /// <summary>
    /// Settles a merchant's MoMo balance at the OVA (the shares held for it, MerchantBalance) with what it owes
    /// (MerchantDebt, its refunds): when the balance covers the debt, the rest is transferred to the merchant's wallet,
    /// which settles the shares once MoMo has done it (CheckTransferFromOVAToMerchantService), or, with nothing left, the
    /// shares are settled at once (SettleTransferTransactionsService); otherwise the missing amount is requested from the
    /// merchant's wallet (request to pay from the merchant to the OVA).
    /// </summary>
    public class SettleMerchantWithOVAService : SOLRANEXOperationBase<SettleMerchantWithOVAReq, SettleMerchantWithOVARes>
    {
        protected override void Execute(SettleMerchantWithOVAReq requestParameter, SettleMerchantWithOVARes responseParameter)
        {
            InternalRequest = JsonConvert.SerializeObject(requestParameter);
            // With a balance of 10000 and a debt of 2500, 7500 goes to the merchant. With a
            // balance of 2000 and a debt of 2500 the remainder is -500, and the request to pay
            // receives both values.
            long remainder = requestParameter.MerchantBalance - requestParameter.MerchantDebt;
            if (remainder > 0)
            {
                // The transfer is queued as a Hangfire job, so it runs later with its arguments
                // serialized into the job.
                BackgroundJob.Enqueue(() => MomoPayTransferFromOVAToMerchant.TransferFromOVAToMerchant(requestParameter.MerchantRefId, requestParameter.TerminalNodeId, requestParameter.MasterTransactionId, requestParameter.TransactionId, remainder, requestParameter.MerchantTransferNonSettleRequests));
            }
            else if (remainder == 0)
            {
                // When the balance exactly covers the debt and no shares are pending, there is
                // nothing to settle.
                if (requestParameter.MerchantTransferNonSettleRequests != null && requestParameter.MerchantTransferNonSettleRequests.Count > 0)
                {
                    // This settlement runs synchronously, within this call.
                    new SettleTransferTransactionsService().ExecuteOperation(new SettleTransferTransactionReq
                    {
                        MerchantRefId = requestParameter.MerchantRefId,
                        TerminalNodeId = requestParameter.TerminalNodeId,
                        MerchantTransferNonSettleRequests = requestParameter.MerchantTransferNonSettleRequests
                    });
                }
            }
            else
            {
                BackgroundJob.Enqueue(() => new MomoPayR2PMerchantToOVA().R2PMerchantToOVA(requestParameter.MerchantRefId, requestParameter.TerminalNodeId, requestParameter.MasterTransactionId, requestParameter.TransactionId, requestParameter.MerchantBalance, requestParameter.MerchantDebt, requestParameter.MerchantTransferNonSettleRequests));
            }

            // Success means the work was queued or settled here. It does not mean a MoMo transfer
            // or request to pay has completed.
            responseParameter.Success = Framework.Definitions.SuccessEnum.Success;
            InternalResponse = JsonConvert.SerializeObject(responseParameter);
            long communicationLogId;
            SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out communicationLogId, nameof(SettleMerchantWithOVAService));
        }

        public override Common.DbPropertyLayer.CommunicationLog FillCommunicationLogObj(SettleMerchantWithOVAReq request)
        {
            return new Common.DbPropertyLayer.CommunicationLog
            {
                RequestDateTime = DateTime.Now.ToString(),
                ServiceName = nameof(SettleMerchantWithOVAService),
                MerchantRefId = request.MerchantRefId,
                TerminalNodeId = request.TerminalNodeId
            };
        }
    }
}
