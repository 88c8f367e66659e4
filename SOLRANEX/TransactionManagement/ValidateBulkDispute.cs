/*
 * Records an uploaded bulk dispute file and checks each of its rows. Execute parses the Dispute
 * text into JSON rows and saves the master as Uploading to obtain its Id. It then saves one detail
 * per row, numbered from 1: in the Saving status when ToDetail found no error, NotValid otherwise.
 * The master then gets Validated, PartialValidation or Invalid from the count of valid rows;
 * SaveBulkDispute accepts only the first two statuses and sends only Saving rows.
 */
using System;
using System.Collections.Generic;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using Newtonsoft.Json.Linq;
using SOLRANEX.BulkManager;
using SOLRANEX.DBHelper;
using static SOLRANEX.Utilities.GlobalEnum;

namespace SOLRANEX.TransactionManagement
{
    public class ValidateBulkDispute : ValidateBulkDispute<ValidateBulkDisputeReq, ValidateBulkDisputeRes>
    {
    }

    /// <summary>
    /// Records an uploaded bulk dispute file of the bank and its rows, each validated: MerchantId is a merchant of the bank,
    /// Amount what its balance is credited (IsCredit true) or debited (false) by, Reason why; all four are required.
    /// </summary>
    public class ValidateBulkDispute<T, R> : TransformOperationBase<T, R>
        where T : ValidateBulkDisputeReq, new()
        where R : ValidateBulkDisputeRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            // Both the file content and a positive bank id are needed; the bank id is what each
            // row's merchant is checked against.
            if (string.IsNullOrWhiteSpace(requestParameter.Dispute) || requestParameter.BankId <= 0)
            {
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var rows = BulkFileRow.Parse(requestParameter.Dispute);
            var master = new BulkDisputeMaster
            {
                FileName = requestParameter.FileName,
                FilePath = requestParameter.FilePath,
                Status = (int)BulkDisputeMasterStatus.Uploading,
                CreateDate = DateTime.Now,
                UserId = requestParameter.CurrentUserId.GetValueOrDefault(),
                BankId = requestParameter.BankId,
                RecordsCount = rows.Count
            };
            // The master is saved first because each detail needs its Id.
            master.Id = BulkDisputeMasterDBHelper.SaveBulkDisputeMaster(master);
            var valid = 0;
            for (var i = 0; i < rows.Count; i++)
            {
                var detail = ToDetail(rows[i], requestParameter.BankId);
                detail.BulkDisputeMasterId = master.Id;
                detail.RowNum = i + 1;
                detail.CreateDate = DateTime.Now;
                // A null ValidationMessage means ToDetail found no error.
                detail.Status = (int)(detail.ValidationMessage == null ? BulkDisputeStatus.Saving : BulkDisputeStatus.NotValid);
                valid += detail.ValidationMessage == null ? 1 : 0;
                BulkDisputeDetailsDBHelper.SaveBulkDisputeDetails(detail);
            }
            // With 5 rows of which 3 are valid, 3 ≠ 5 and 3 > 0 give PartialValidation; 5 of 5
            // gives Validated, and 0 gives Invalid.
            master.Status = (int)(valid == rows.Count ? BulkDisputeMasterStatus.Validated
                : valid > 0 ? BulkDisputeMasterStatus.PartialValidation : BulkDisputeMasterStatus.Invalid);
            master.LastUpdateDate = DateTime.Now;
            BulkDisputeMasterDBHelper.SaveBulkDisputeMaster(master);
            responseParameter.Success = SuccessEnum.Success;
        }

        /// <summary>The dispute of the row, its validation message null when it can be made.</summary>
        private static BulkDisputeDetails ToDetail(JObject row, long bankId)
        {
            var detail = new BulkDisputeDetails { Reason = BulkFileRow.Cell(row, "Reason") };
            var errors = new List<string>();
            decimal merchantId, amount;
            bool isCredit;
            var merchantCell = BulkFileRow.Cell(row, "MerchantId");
            var amountCell = BulkFileRow.Cell(row, "Amount");
            var creditCell = BulkFileRow.Cell(row, "IsCredit");
            Merchant merchant = null;
            if (merchantCell == null)
                errors.Add("Merchant ID is required.");
            else if (!decimal.TryParse(merchantCell, out merchantId) || (merchant = MerchantDBHelper.GetMerchantByMerchantId(merchantId)) == null || merchant.BankId != bankId)
                errors.Add("Merchant ID is not a merchant of the bank.");
            else
            {
                detail.MerchantId = merchant.MerchantId;
                detail.MerchantRefId = merchant.MerchantRefId;
            }
            if (amountCell == null)
                errors.Add("Amount is required.");
            else if (!decimal.TryParse(amountCell, out amount) || amount <= 0)
                errors.Add(MwServerConstants.AmountNotValid);
            else
                detail.Amount = amount;
            if (creditCell == null)
                errors.Add("IsCredit is required.");
            else if (bool.TryParse(creditCell, out isCredit) || creditCell == "1" || creditCell == "0")
                detail.IsCredit = creditCell == "1" || isCredit;
            else
                errors.Add("IsCredit is true or false.");
            if (detail.Reason == null)
                errors.Add("Reason is required.");
            // All of a row's errors are reported together, joined by spaces, e.g. "Amount is
            // required. Reason is required."
            detail.ValidationMessage = errors.Count == 0 ? null : string.Join(" ", errors);
            return detail;
        }
    }
}
