/*
 * Searches, fetches and saves merchant batches kept per terminal. The search returns a database
 * page with its total on the first row, and the fetch adds the merchant's bank id to the batch it
 * loads. The save checks the batch's ids, stamps the close date of a closed batch, and treats a
 * result of zero or less as a failure.
 */
using System;
using System.Linq;
using Common.Constants;
using Common.Exceptions;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>Merchant/SearchMerchantBatch: a page of a merchant's batches on its terminals.</summary>
    public class SearchMerchantBatch : SearchMerchantBatch<SearchMerchantBatchsReq, SearchMerchantBatchsRes>
    {
    }

    public class SearchMerchantBatch<T, R> : TransformOperationBase<T, R>
        where T : SearchMerchantBatchsReq, new()
        where R : SearchMerchantBatchsRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.MerchantBatchs = TerminalMerchantBatchDBHelper.SearchTerminalMerchantBatches(requestParameter);
            // No rows gives a total of zero; otherwise the first row's TotalCount is used.
            responseParameter.TotalCount = responseParameter.MerchantBatchs.Count > 0 ? responseParameter.MerchantBatchs.First().TotalCount : 0;
            responseParameter.Success = SuccessEnum.Success;
        }
    }

    /// <summary>Merchant/FetchMerchantBatch: a batch by its id, with the bank of its merchant.</summary>
    public class FetchMerchantBatch : FetchMerchantBatch<FetchMerchantBatchReq, FetchMerchantBatchRes>
    {
    }

    public class FetchMerchantBatch<T, R> : TransformOperationBase<T, R>
        where T : FetchMerchantBatchReq, new()
        where R : FetchMerchantBatchRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            var batch = TerminalMerchantBatchDBHelper.GetTerminalMerchantBatch(requestParameter.Id);
            // An unknown id is reported as an invalid request rather than as an empty response.
            if (batch == null)
            {
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
            }
            // The merchant is loaded only to read its bank.
            var merchant = MerchantDBHelper.GetMerchant(batch.MerchantRefId, true);
            responseParameter.TerminalMerchantBatch = batch;
            // A missing merchant, or one with no bank, gives BankId 0 rather than an error.
            responseParameter.BankId = merchant == null ? 0 : merchant.BankId.GetValueOrDefault();
            responseParameter.Success = SuccessEnum.Success;
        }
    }

    /// <summary>
    /// Merchant/SaveMerchantBatch: opens a merchant's batch on a terminal, or updates the batch of that number (a closed
    /// batch gets its close date).
    /// </summary>
    public class SaveMerchantBatch : SaveMerchantBatch<SaveMerchantBatchReq, SaveMerchantBatchRes>
    {
    }

    public class SaveMerchantBatch<T, R> : TransformOperationBase<T, R>
        where T : SaveMerchantBatchReq, new()
        where R : SaveMerchantBatchRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            var batch = requestParameter.MerchantBatch;
            // The merchant, the terminal node and the batch number must each be positive; any
            // failure gives the same invalid-request error.
            if (batch == null || batch.MerchantRefId <= 0 || batch.NodeId <= 0 || batch.BatchId <= 0)
            {
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var batch = requestParameter.MerchantBatch;
            // A close date is set only for a closed batch that has none, so an existing date is
            // kept.
            if (batch.Status == (int)BatchStatus.Closed && !batch.CloseDate.HasValue)
            {
                batch.CloseDate = DateTime.Now;
            }
            // Whether this inserts or updates is left to the helper; the operation only checks
            // that the result is positive.
            if (TerminalMerchantBatchDBHelper.SaveTerminalMerchantBatch(batch) <= 0)
            {
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
            }
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
