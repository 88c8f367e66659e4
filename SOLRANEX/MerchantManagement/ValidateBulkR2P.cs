/*
 * Records a merchant's uploaded bulk request-to-pay file. ValidateRequest loads the merchant into
 * a field for Execute. Execute saves a master as Uploading, checks each row's ReceiverId and
 * TransactionAmount, and saves a detail per row with the amount in minor units of the bank's
 * default currency. The master ends Valid, PartialValid or Invalid depending on how many rows
 * passed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Manager;
using SOLRANEX.BulkManager;
using SOLRANEX.DBHelper;

namespace SOLRANEX.MerchantManagement
{
    public class ValidateBulkR2P : ValidateBulkR2P<ValidateBulkR2PReq, ValidateBulkR2PRes>
    {
    }

    /// <summary>
    /// Records an uploaded bulk request-to-pay file of the signed-in merchant and its rows, each validated: ReceiverId is the
    /// receiver's wallet (its mobile, 8-15 digits), TransactionAmount what is asked (in the currency's units, as 100.00).
    /// A valid row awaits its request (NotSent), a wrong one is NotValid with its message.
    /// </summary>
    public class ValidateBulkR2P<T, R> : TransformOperationBase<T, R>
        where T : ValidateBulkR2PReq, new()
        where R : ValidateBulkR2PRes, new()
    {
        private Merchant merchant;

        protected override void ValidateRequest(T requestParameter)
        {
            // An unknown merchant and an empty file both give the same InvalidRequest system
            // error.
            merchant = requestParameter.MerchantRefId > 0 ? MerchantDBHelper.GetMerchant(requestParameter.MerchantRefId) : null;
            if (string.IsNullOrWhiteSpace(requestParameter.R2P) || merchant == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var rows = BulkFileRow.Parse(requestParameter.R2P);
            var master = new BulkR2PMaster
            {
                FileName = requestParameter.FileName,
                FilePath = requestParameter.FilePath,
                Status = (int)MerchantBulkR2PMasterStatus.Uploading,
                CreateDate = DateTime.Now,
                UserId = requestParameter.CurrentUserId.GetValueOrDefault(),
                MerchantRefId = merchant.MerchantRefId,
                R2PCount = rows.Count
            };
            master.Id = BulkR2PMasterDBHelper.SaveBulkR2PMaster(master);
            // The fraction is looked up once per file, from the default currency of the merchant's
            // bank.
            var fraction = CurrencyManagement.GetDecimalFraction(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.DefaultCurrencyCode, merchant.BankId));
            var valid = 0;
            for (var i = 0; i < rows.Count; i++)
            {
                var errors = new List<string>();
                var receiver = BulkFileRow.Cell(rows[i], "ReceiverId");
                var amountCell = BulkFileRow.Cell(rows[i], "TransactionAmount");
                // The amount stays 0 when the cell is missing or unparsable, so invalid rows are
                // stored with amount 0.
                decimal amount = 0;
                // A receiver must be 8 to 15 characters, all digits; a missing one gets its own
                // message.
                if (receiver == null)
                    errors.Add("Receiver ID is required.");
                else if (receiver.Length < 8 || receiver.Length > 15 || !receiver.All(char.IsDigit))
                    errors.Add("Receiver ID is not a wallet number.");
                if (amountCell == null)
                    errors.Add("Transaction amount is required.");
                else if (!decimal.TryParse(amountCell, out amount) || amount <= 0)
                    errors.Add(MwServerConstants.AmountNotValid);
                valid += errors.Count == 0 ? 1 : 0;
                BulkR2PDetailsDBHelper.SaveBulkR2PDetails(new BulkR2PDetails
                {
                    BulkR2PMasterId = master.Id,
                    ReceiverId = receiver,
                    TransactionAmount = (long)Math.Round(amount * (decimal)Math.Pow(10, fraction)),
                    ValidationMessage = errors.Count == 0 ? null : string.Join(" ", errors),
                    RecordStatus = (int)(errors.Count == 0 ? MerchantBulkR2PDetailsStatus.NotSent : MerchantBulkR2PDetailsStatus.NotValid),
                    RowNum = i + 1,
                    CreateDate = DateTime.Now
                });
            }
            // All rows valid gives Valid, some gives PartialValid, and none gives Invalid. An
            // empty file counts as Valid, because 0 equals rows.Count.
            master.Status = (int)(valid == rows.Count ? MerchantBulkR2PMasterStatus.Valid : valid > 0 ? MerchantBulkR2PMasterStatus.PartialValid : MerchantBulkR2PMasterStatus.Invalid);
            master.UpdateDate = DateTime.Now;
            BulkR2PMasterDBHelper.SaveBulkR2PMaster(master);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
