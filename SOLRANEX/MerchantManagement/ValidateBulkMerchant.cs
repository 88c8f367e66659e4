/*
 * Records an uploaded bulk merchant file. The master is saved as Uploading, then each parsed row
 * becomes a SaveMerchantReq and is checked for a name, a category code, the Tahweel mobile format,
 * names repeated in the file, and clashes found by ValidateMerchantId.Validate. Every row gets a
 * detail record holding its message, or no message when valid. The master ends Valid if at least
 * one row passed and Invalid otherwise. The name set is shared across all rows of the file.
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
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SOLRANEX.BulkManager;
using SOLRANEX.DBHelper;

namespace SOLRANEX.MerchantManagement
{
    public class ValidateBulkMerchant : ValidateBulkMerchant<ValidateBulkMerchantReq, ValidateBulkMerchantRes>
    {
    }

    /// <summary>
    /// Records an uploaded bulk merchant file of the bank and its rows, each validated; a valid row keeps the merchant's
    /// save request for SaveBulkMerchant. A row's columns are named as the merchant's fields (MerchantName and
    /// CategoryCodeId required, MerchantId given by the bank's range when empty); TahweelMobile, when given, is the mobile
    /// of the merchant's Tahweel wallet (its contact phone).
    /// </summary>
    public class ValidateBulkMerchant<T, R> : TransformOperationBase<T, R>
        where T : ValidateBulkMerchantReq, new()
        where R : ValidateBulkMerchantRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            // Both the file content and a positive bank id are required.
            if (string.IsNullOrWhiteSpace(requestParameter.Merchants) || requestParameter.BankId <= 0)
            {
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var rows = BulkFileRow.Parse(requestParameter.Merchants);
            var master = new BulkMerchantMaster
            {
                FileName = requestParameter.FileName,
                FilePath = requestParameter.FilePath,
                Status = (int)BulkMerchantMasterStatusEnum.Uploading,
                CreateDate = DateTime.Now,
                UserId = requestParameter.CurrentUserId.GetValueOrDefault(),
                BankId = requestParameter.BankId,
                MerchantCount = rows.Count
            };
            // The master is saved first so every detail row can carry its id; the same object is
            // saved again at the end with the final status.
            master.Id = BulkMerchantMasterDBHelper.SaveBulkMerchantMaster(master);
            // Names are compared trimmed and case-insensitively, and only within this file.
            var namesInFile = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var valid = 0;
            for (var i = 0; i < rows.Count; i++)
            {
                // Stays null when ToMerchant throws, and then the detail keeps the raw row JSON
                // instead.
                SaveMerchantReq saveMerchantReq = null;
                string message;
                try
                {
                    saveMerchantReq = new SaveMerchantReq { Merchant = ToMerchant(rows[i], requestParameter.BankId) };
                    message = ValidateRow(saveMerchantReq.Merchant, BulkFileRow.Cell(rows[i], "TahweelMobile"), namesInFile);
                }
                catch (Exception)
                {
                    message = "Invalid data format.";
                }
                // Only rows with no message count as valid.
                valid += message == null ? 1 : 0;
                BulkMerchantDetailsDBHelper.SaveBulkMerchantDetails(new BulkMerchantDetails
                {
                    BulkMerchantMasterId = master.Id,
                    MerchantObj = saveMerchantReq == null ? rows[i].ToString(Formatting.None)
                        : JsonConvert.SerializeObject(saveMerchantReq, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }),
                    MerchantName = BulkFileRow.Cell(rows[i], "MerchantName"),
                    ValidationMessage = message,
                    RecordStatus = (int)(message == null ? BulkApprovalDetailsStatus.Saving : BulkApprovalDetailsStatus.Error),
                    CreateDate = DateTime.Now,
                    RowNum = i + 1
                });
            }
            // A single valid row makes the whole file Valid. Only a file with no valid row is
            // Invalid, and that includes an empty file, since valid stays 0.
            master.Status = (int)(valid > 0 ? BulkMerchantMasterStatusEnum.Valid : BulkMerchantMasterStatusEnum.Invalid);
            master.UpdateDate = DateTime.Now;
            BulkMerchantMasterDBHelper.SaveBulkMerchantMaster(master);
            responseParameter.Success = SuccessEnum.Success;
        }

        private static Merchant ToMerchant(JObject row, long bankId)
        {
            // MerchantRefId is reset to 0 so the row is treated as a new merchant, and the
            // request's bank id overrides any bank in the row.
            var merchant = BulkFileRow.ToObject<Merchant>(row);
            merchant.MerchantRefId = 0;
            merchant.BankId = bankId;
            merchant.IsDeleted = false;
            var tahweelMobile = BulkFileRow.Cell(row, "TahweelMobile");
            // Any non-null TahweelMobile cell marks the merchant Tahweel and overwrites
            // ContactPersonPhone with it.
            if (tahweelMobile != null)
            {
                merchant.IsTahweel = true;
                merchant.ContactPersonPhone = tahweelMobile;
            }
            return merchant;
        }

        /// <summary>The reasons the row's merchant can't be saved, or null when it can.</summary>
        private static string ValidateRow(Merchant merchant, string tahweelMobile, HashSet<string> namesInFile)
        {
            var errors = new List<string>();
            if (string.IsNullOrWhiteSpace(merchant.MerchantName))
            {
                errors.Add("Merchant name is required.");
            }
            else if (!namesInFile.Add(merchant.MerchantName.Trim()))
            {
                errors.Add(MwServerConstants.MerchantNameAlreadyExist);
            }
            if (!merchant.CategoryCodeId.HasValue)
            {
                errors.Add("Category code is required.");
            }
            // The mobile must be 8 to 15 characters, all digits. For example, "01012345678"
            // passes, but a leading '+' fails.
            if (tahweelMobile != null && (tahweelMobile.Length < 8 || tahweelMobile.Length > 15 || !tahweelMobile.All(char.IsDigit)))
            {
                errors.Add("Tahweel mobile is not valid.");
            }
            try
            {
                // A MerchantRefId of 0 compares the merchant against every existing merchant.
                // Validate stops at its first clash, so it adds at most one message.
                ValidateMerchantId.Validate(0, merchant.MerchantId, merchant.BankId.Value, merchant.AcquirerId, merchant.MerchantName);
            }
            catch (SOLRANEXBusinessException ex)
            {
                errors.Add(ex.Message);
            }
            // Distinct drops the repeated name message when both the in-file check and the bank
            // check report MerchantNameAlreadyExist; messages are joined with spaces.
            return errors.Count == 0 ? null : string.Join(" ", errors.Distinct());
        }
    }
}
