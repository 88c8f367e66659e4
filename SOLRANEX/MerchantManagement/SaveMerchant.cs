/*
 * Saves a merchant with every related record its request carries, and reports which merchant
 * fields the request changes. FillCurrentDataForAudit loads the stored merchant into
 * merchantForAudit, and GetChangingForAudit compares it property by property with the incoming
 * merchant. ValidateRequest checks the required fields unless the merchant is being deleted.
 * Execute saves in a fixed order: first the single accounts and the limit, so their ids can go on
 * the merchant row; then the settlement and the merchant itself; then the per-merchant lists that
 * need its reference id. At the end, a locked merchant data record is unlocked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>
    /// Adds, edits or deletes a merchant with the accounts, limits, settlement, MDR and documents its request carries.
    /// A merchant that is not deleted needs its bank, merchant id, name and category, and ValidateMerchantId's checks.
    /// </summary>
    public class SaveMerchant : SaveMerchant<SaveMerchantReq, SaveMerchantRes>
    {
    }

    /// <summary>
    /// Holds the audit snapshot between calls, so an instance carries state from
    /// FillCurrentDataForAudit to GetChangingForAudit; the derived SaveMerchant only fixes the
    /// request and response types.
    /// </summary>
    public class SaveMerchant<T, R> : TransformOperationBase<T, R>
        where T : SaveMerchantReq, new()
        where R : SaveMerchantRes, new()
    {
        /// <summary>The merchant as stored before the request, captured by FillCurrentDataForAudit.</summary>
        public Merchant merchantForAudit;

        /// <summary>
        /// Loads the stored merchant for an edit or a delete; a request with no merchant, or with a
        /// MerchantRefId of zero or less as for a new merchant, leaves the snapshot null.
        /// </summary>
        public override void FillCurrentDataForAudit(T requestParameter)
        {
            // Cleared first so that a snapshot left from an earlier request on this instance can't
            // be compared with a different merchant.
            merchantForAudit = null;
            if (requestParameter.Merchant != null && requestParameter.Merchant.MerchantRefId > 0)
            {
                merchantForAudit = MerchantDBHelper.GetMerchant(requestParameter.Merchant.MerchantRefId, true);
            }
        }

        /// <summary>
        /// The merchant's fields the request changes, named "Merchant.Field" (the logo as Merchant.Logo).
        /// </summary>
        public override List<DataAudit> GetChangingForAudit(T requestParameter, bool notAllowLocalization, long? bankId = null)
        {
            var changes = new List<DataAudit>();
            if (requestParameter.Merchant == null)
            {
                return changes;
            }
            // On delete every field is reported with an empty new value, whether or not it
            // differs.
            var isDelete = PipelineAction == PipelineActions.Delete;
            // Only readable properties without index parameters are read, since GetValue with no
            // index arguments can't read an indexer.
            foreach (var property in typeof(Merchant).GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
            {
                var newValue = property.GetValue(requestParameter.Merchant);
                // With no snapshot, as for a new merchant, every old value is null, so each field
                // with a non-empty new value counts as a change.
                var oldValue = merchantForAudit == null ? null : property.GetValue(merchantForAudit);
                // Byte arrays are compared as Base64 text because an array's ToString gives only
                // its type name and would hide a changed logo; for example, a logo going from
                // bytes 1,2 to 1,3 shows as AQI= to AQM=.
                if (property.PropertyType == typeof(byte[]))
                {
                    newValue = newValue == null ? null : Convert.ToBase64String((byte[])newValue);
                    oldValue = oldValue == null ? null : Convert.ToBase64String((byte[])oldValue);
                }
                else if (property.PropertyType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(property.PropertyType))
                {
                    // Other collections are skipped; string is kept out of this test because it is
                    // itself enumerable.
                    continue;
                }
                // Null becomes empty text, so a field going from null to an empty string isn't
                // reported.
                var oldText = oldValue == null ? string.Empty : oldValue.ToString();
                var newText = newValue == null ? string.Empty : newValue.ToString();
                // Example: MerchantName stored as Shop A and sent as Shop B yields
                // Merchant.MerchantName with old value Shop A and new value Shop B.
                if (isDelete || oldText != newText)
                {
                    changes.Add(new DataAudit { FieldName = "Merchant." + property.Name, FieldOldValue = oldText, FieldNewValue = isDelete ? string.Empty : newText });
                }
            }
            return changes;
        }

        /// <summary>
        /// Throws at the first rule that fails, so each request reports only one missing field.
        /// </summary>
        protected override void ValidateRequest(T requestParameter)
        {
            var merchant = requestParameter.Merchant;
            if (merchant == null)
            {
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
            }
            // A delete, or a merchant already flagged IsDeleted, skips every further check and
            // needs only the merchant object.
            if (PipelineAction == PipelineActions.Delete || merchant.IsDeleted)
            {
                return;
            }
            // The comparison is lifted over the nullable, so a null bank and a zero or negative
            // bank both fail here.
            if (!merchant.BankId.HasValue || merchant.BankId <= 0)
            {
                throw new SOLRANEXBusinessException(string.Format(MwServerConstants.RequiredField, "Bank"));
            }
            if (merchant.MerchantId <= 0)
            {
                throw new SOLRANEXBusinessException(string.Format(MwServerConstants.RequiredField, "Merchant ID"));
            }
            if (string.IsNullOrWhiteSpace(merchant.MerchantName))
            {
                throw new SOLRANEXBusinessException(string.Format(MwServerConstants.RequiredField, "Merchant name"));
            }
            if (!merchant.CategoryCodeId.HasValue)
            {
                throw new SOLRANEXBusinessException(string.Format(MwServerConstants.RequiredField, "Category code"));
            }
            // Runs last, once BankId is known to hold a value, so reading BankId.Value can't
            // throw.
            ValidateMerchantId.Validate(merchant.MerchantRefId, merchant.MerchantId, merchant.BankId.Value, merchant.AcquirerId, merchant.MerchantName);
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var merchant = requestParameter.Merchant;
            // A delete goes through the same save path as an edit, with the merchant flagged
            // IsDeleted rather than removed by this method.
            if (PipelineAction == PipelineActions.Delete)
            {
                merchant.IsDeleted = true;
            }

            // Each single related record present in the request is saved before the merchant, and
            // its returned id is written onto the merchant so the merchant row points at it; an
            // absent part leaves the id the request already carries.
            if (requestParameter.MerchantTransactionLimit != null)
            {
                merchant.TransactionLimitId = TransactionLimitDBHelper.SaveTransactionLimit(requestParameter.MerchantTransactionLimit);
            }
            if (requestParameter.MerchantmVisaAccount != null)
            {
                merchant.mVisaAccountId = mVisaAccountDBHelper.SavemVisaAccount(requestParameter.MerchantmVisaAccount);
            }
            if (requestParameter.MerchantMasterPassAccount != null)
            {
                merchant.MasterPathAccountId = MasterVisaAccountDBHelper.SaveMasterVisaAccount(requestParameter.MerchantMasterPassAccount);
            }
            if (requestParameter.MerchantAggregatorAccount != null)
            {
                merchant.AggregatorAccountId = AggregatorAccountDBHelper.SaveAggregatorAccount(requestParameter.MerchantAggregatorAccount);
            }
            if (requestParameter.TouchPointAccount != null)
            {
                merchant.TouchPointAccountId = TouchPointAccountDBHelper.SaveTouchPointAccount(requestParameter.TouchPointAccount);
            }
            if (requestParameter.CYDARELAccountData != null)
            {
                merchant.CYDARELAccountId = CYDARELAccountDataDBHelper.SaveCYDARELAccountData(requestParameter.CYDARELAccountData);
            }

            // Only an unset creation date (DateTime's default) is filled, so an edit that sends
            // the stored date keeps it.
            if (merchant.CreationDate == default(DateTime))
            {
                merchant.CreationDate = DateTime.Now;
            }
            // The update time is stamped only for an existing merchant; a new one keeps the value
            // it was sent with.
            merchant.LastUpdateDate = merchant.MerchantRefId > 0 ? DateTime.Now : merchant.LastUpdateDate;

            if (requestParameter.MerchantSettlementData != null)
            {
                // A new merchant has no reference id yet, so its settlement is first saved with a
                // null merchant reference and relinked once the merchant exists.
                requestParameter.MerchantSettlementData.MerchantRefId = merchant.MerchantRefId > 0 ? merchant.MerchantRefId : (long?)null;
                // The settlement id goes on the merchant before the merchant is saved, and it is
                // reused as the settlement's Id for the relink.
                merchant.SettlementId = (int)MerchantSettlementDBHelper.SaveMerchantSettlement(requestParameter.MerchantSettlementData);
            }

            var merchantRefId = MerchantDBHelper.SaveMerchant(merchant);
            // A result of zero or less is treated as a failed save.
            if (merchantRefId <= 0)
            {
                throw new SOLRANEXBusinessException("Merchant not saved");
            }
            merchant.MerchantRefId = (int)merchantRefId;
            // Only the new-merchant case still has a null reference here; the settlement is saved
            // again under the Id from its first save, now carrying the new merchant reference.
            if (requestParameter.MerchantSettlementData != null && !requestParameter.MerchantSettlementData.MerchantRefId.HasValue)
            {
                requestParameter.MerchantSettlementData.Id = merchant.SettlementId.GetValueOrDefault();
                requestParameter.MerchantSettlementData.MerchantRefId = merchant.MerchantRefId;
                MerchantSettlementDBHelper.SaveMerchantSettlement(requestParameter.MerchantSettlementData);
            }

            // The account lists, MDR rows and documents each need the merchant's reference id, so
            // they are saved only once it is known; a null list saves nothing.
            foreach (var account in requestParameter.MerchantMPGSAccount ?? new List<MPGSAccountVM>())
            {
                account.MerchantRefId = merchant.MerchantRefId;
                MPGSAccountDBHelper.SaveMPGSAccount(account);
            }
            foreach (var account in requestParameter.MerchantMiGSAccount ?? new List<MiGSAccountVM>())
            {
                account.MerchantRefId = merchant.MerchantRefId;
                MiGSAccountDBHelper.SaveMiGSAccount(account);
            }
            foreach (var account in requestParameter.MerchantCyberSourceAccount ?? new List<CyberSourceAccountVM>())
            {
                account.MerchantRefId = merchant.MerchantRefId;
                CyberSourceAccountDBHelper.SaveCyberSourceAccount(account);
            }
            // An MDR row is saved when it already has an Id or the merchant has a settlement; a
            // row without its own settlement id takes the merchant's. For example, Id 0 with
            // MerchantSettlement_Id 0 and merchant settlement 7 is saved with 7, while Id 5 with
            // MerchantSettlement_Id 0 and no merchant settlement is saved with 0.
            foreach (var mdr in (requestParameter.MerchantMDRListData ?? new List<MerchantMDR>()).Where(m => m.Id > 0 || merchant.SettlementId.HasValue))
            {
                mdr.MerchantSettlement_Id = mdr.MerchantSettlement_Id > 0 ? mdr.MerchantSettlement_Id : merchant.SettlementId.GetValueOrDefault();
                MerchantMDRDBHelper.SaveMerchantSettlementData(mdr);
            }
            foreach (var document in requestParameter.MerchantDocuments ?? new List<MerchantDocuments>())
            {
                document.MerchantRefID = merchant.MerchantRefId;
                // Documents keep a creation date they already carry; unset ones get the current
                // time.
                document.CreationDate = document.CreationDate == default(DateTime) ? DateTime.Now : document.CreationDate;
                MerchantDocumentsDBHelper.SaveMerchantDocuments(document);
            }

            // The merchant was locked while its change waited for approval.
            var merchantData = MerchantDataDBHelper.GetMerchantDataByMerchantRefId(merchant.MerchantRefId);
            // Unlocked only when a record exists and is locked, so an unlocked or missing record
            // causes no write.
            if (merchantData != null && merchantData.IsLocked)
            {
                merchantData.IsLocked = false;
                MerchantDataDBHelper.SaveMerchantData(merchantData);
            }

            // The response returns the reference id, which for a new merchant is the one just
            // created.
            responseParameter.MerchantRefId = merchant.MerchantRefId;
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
