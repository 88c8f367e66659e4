/*
 * Validates an uploaded bulk refund file for a bank. The generic operation saves a master as
 * Uploding, runs the static ValidateRow on each row, saves a detail with its message, and finally
 * sets the master to Valid, PartialValid or Invalid. ValidateRow returns the original transaction
 * and the minor-unit amount through out parameters. The caller's reference set spans the file so
 * repeated references are caught. Rows passing the field checks are then checked for a zero
 * response code and by the CheckTransactionForRefund operation, whose business refusals become the
 * row's message.
 */
using System;
using System.Collections.Generic;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.Framework.core;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using Newtonsoft.Json.Linq;
using SOLRANEX.BulkManager;
using SOLRANEX.DBHelper;

namespace SOLRANEX.MerchantManagement
{
    public class ValidateBulkRefund : ValidateBulkRefund<ValidateBulkRefundReq, ValidateBulkRefundRes>
    {
        /// <summary>
        /// The reason a refund row can't be made, or null when it can: SystemReference is the id of an approved
        /// transaction of the bank, TransactionAmount (in the currency's units) what of it is refunded, RefundReason why.
        /// </summary>
        internal static string ValidateRow(JObject row, long bankId, HashSet<string> referencesInFile, out TransactionData original, out decimal minorAmount)
        {
            var errors = new List<string>();
            original = null;
            minorAmount = 0;
            long transactionId;
            decimal amount;
            var reference = BulkFileRow.Cell(row, "SystemReference");
            var amountCell = BulkFileRow.Cell(row, "TransactionAmount");
            // The reference is added to the set before it is parsed, so a repeat is caught even
            // when it is not a number. Otherwise it must parse as a long, load a transaction, and
            // belong to a merchant of this bank. Original stays set when the transaction exists
            // but belongs to another bank.
            if (reference == null)
                errors.Add("System reference is required.");
            else if (!referencesInFile.Add(reference))
                errors.Add("The transaction is already in the file.");
            else if (!long.TryParse(reference, out transactionId) || (original = TransactionDBHelper.GetTransaction(transactionId)) == null
                     || MerchantDBHelper.GetMerchant(original.MerchantRefId.GetValueOrDefault())?.BankId != bankId)
                errors.Add("The transaction is not found.");
            // The minor amount is computed only once the original is known, using the original
            // transaction's currency. For example, 25.50 with fraction 2 gives 2550.
            if (amountCell == null)
                errors.Add("Transaction amount is required.");
            else if (!decimal.TryParse(amountCell, out amount) || amount <= 0)
                errors.Add(MwServerConstants.AmountNotValid);
            else if (original != null)
                minorAmount = amount * (decimal)Math.Pow(10, CurrencyManagement.GetDecimalFraction((int?)original.CurrencyId));
            // The refund reason is only required to be present.
            if (BulkFileRow.Cell(row, "RefundReason") == null)
                errors.Add("Refund reason is required.");
            // Errors being empty means the reference branch passed, so original is non-null inside
            // this block.
            if (errors.Count == 0)
            {
                try
                {
                    // A transaction with a non-zero response code is refused before the refund
                    // check runs.
                    if (original.ResponseCode != 0)
                        throw new SOLRANEXBusinessException(MwServerConstants.TransactionIsNotValidToRefund);
                    // The requested minor amount is cast to long, which truncates, so 2550.5
                    // becomes 2550. Only business exceptions are caught; any other exception
                    // propagates and aborts the whole file.
                    new CheckTransactionForRefund().ExecuteOperation(new CheckTransactionForRefundReq
                    {
                        TransactionId = original.ID,
                        TxnTypeId = original.TxnTypeId,
                        IsRefunded = original.IsRefunded,
                        Amount = (long)minorAmount,
                        TransactionAmount = original.Amount.GetValueOrDefault(),
                        BankId = bankId,
                        TotalAmountRefunded = original.TotalAmountRefunded,
                        Merchant = MerchantDBHelper.GetMerchant(original.MerchantRefId.GetValueOrDefault()),
                        HostRefId = original.HostRefId,
                        TxnDate = original.Date
                    });
                }
                catch (SOLRANEXBusinessException ex)
                {
                    errors.Add(ex.Message);
                }
            }
            // Messages are joined with spaces and, unlike the merchant file, without removing
            // duplicates.
            return errors.Count == 0 ? null : string.Join(" ", errors);
        }
    }

    /// <summary>
    /// Records an uploaded bulk refund file of the bank and its rows, each validated: a valid row awaits its refund
    /// (NotSent), a wrong one is NotValid with its message, which the validation report lists.
    /// </summary>
    public class ValidateBulkRefund<T, R> : TransformOperationBase<T, R>
        where T : ValidateBulkRefundReq, new()
        where R : ValidateBulkRefundRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            // Both the file content and a positive bank id are required.
            if (string.IsNullOrWhiteSpace(requestParameter.Refund) || requestParameter.BankId <= 0)
            {
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var rows = BulkFileRow.Parse(requestParameter.Refund);
            var master = new BulkRefundMaster
            {
                FileName = requestParameter.FileName,
                FilePath = requestParameter.FilePath,
                Status = (int)BulkRefundStatusEnum.Uploding,
                CreateDate = DateTime.Now,
                UserId = requestParameter.CurrentUserId.GetValueOrDefault(),
                BankId = requestParameter.BankId,
                Count = rows.Count
            };
            // The master is saved first so detail rows can reference its id.
            master.Id = BulkRefundMasterDBHelper.SaveBulkRefundMaster(master);
            // References are compared ordinally and case-sensitively, within this file only.
            var referencesInFile = new HashSet<string>();
            var valid = 0;
            for (var i = 0; i < rows.Count; i++)
            {
                TransactionData original;
                decimal minorAmount, amount;
                var message = ValidateBulkRefund.ValidateRow(rows[i], requestParameter.BankId, referencesInFile, out original, out minorAmount);
                valid += message == null ? 1 : 0;
                BulkRefundDetailsDBHelper.SaveBulkRefundDetails(new BulkRefundDetails
                {
                    BulkRefundMasterId = master.Id,
                    SystemReference = BulkFileRow.Cell(rows[i], "SystemReference"),
                    TransactionAmount = decimal.TryParse(BulkFileRow.Cell(rows[i], "TransactionAmount"), out amount) ? amount : 0,
                    RefundReason = BulkFileRow.Cell(rows[i], "RefundReason"),
                    Message = message,
                    Status = (int)(message == null ? BulkRefundDetailesStatusEnum.NotSent : BulkRefundDetailesStatusEnum.NotValid),
                    CreateDate = DateTime.Now,
                    RowNum = i + 1
                });
            }
            // All rows valid gives Valid, some gives PartialValid, and none gives Invalid. An
            // empty file ends Valid, because 0 equals rows.Count.
            master.Status = (int)(valid == rows.Count ? BulkRefundStatusEnum.Valid : valid > 0 ? BulkRefundStatusEnum.PartialValid : BulkRefundStatusEnum.Invalid);
            master.UpdateDate = DateTime.Now;
            BulkRefundMasterDBHelper.SaveBulkRefundMaster(master);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
