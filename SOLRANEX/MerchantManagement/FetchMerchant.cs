/*
 * Loads one merchant by reference id, or else by merchant id, and fails if none is found. Bank and
 * category names are then set on the merchant object itself. The merchant's ids decide which
 * optional parts are loaded: limit, settlement with MDR, and mVisa account. Documents, gateway
 * accounts, sub-merchant ids, the pipeline lock and the bank's channel flags are added after that.
 * Parts whose ids are missing stay at their defaults in the response.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Manager;
using SOLRANEX.DBHelper;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>
    /// Merchant/Fetch: a merchant (by reference id, else by merchant id, deleted ones too unless IncludeDeleted is false)
    /// with its bank and category names, limits, settlement and MDR, accounts, documents and its bank's channel flags.
    /// </summary>
    public class FetchMerchant : FetchMerchant<FetchMerchantReq, FetchMerchantRes>
    {
    }

    public class FetchMerchant<T, R> : TransformOperationBase<T, R>
        where T : FetchMerchantReq, new()
        where R : FetchMerchantRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // IncludeDeleted null counts as true, so deleted merchants are returned unless the
            // caller sends false.
            var withDeleted = requestParameter.IncludeDeleted ?? true;
            // A positive MerchantRefId takes priority; otherwise MerchantId is used.
            var merchant = requestParameter.MerchantRefId > 0
                ? MerchantDBHelper.GetMerchant(requestParameter.MerchantRefId, withDeleted)
                : MerchantDBHelper.GetMerchantByMerchantId(requestParameter.MerchantId, withDeleted);
            if (merchant == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.MerchantNotExistsError);
            }
            // The bank id is 0 when the merchant has none; the MPGS and CyberSource lookups below
            // still receive it.
            var bankId = merchant.BankId.GetValueOrDefault();
            var bank = merchant.BankId.HasValue ? BankDBHelper.GetBank(bankId) : null;
            merchant.BankName = bank == null ? null : bank.Name;
            var category = merchant.CategoryCodeId.HasValue ? MerchantCategoryCodeDBHelper.GetMerchantCategoryCode(merchant.CategoryCodeId.Value) : null;
            merchant.CategoryCodeName = category == null ? null : category.CatName;
            responseParameter.Merchant = merchant;

            // Each optional part is read only when its id is set; otherwise its response property
            // keeps its default.
            if (merchant.TransactionLimitId.HasValue)
            {
                responseParameter.MerchantTransactionLimit = TransactionLimitDBHelper.GetTransactionLimit(merchant.TransactionLimitId.Value);
            }
            if (merchant.SettlementId.HasValue)
            {
                responseParameter.MerchantSettlementAccount = MerchantSettlementDBHelper.GetMerchantSettlement(merchant.SettlementId.Value);
                // The MDR list is keyed by settlement id; the null second argument adds no other
                // filter.
                responseParameter.MerchantMDRListData = MerchantMDRDBHelper.GetMerchantMDRByMerchantSettlementId(merchant.SettlementId.Value, null);
            }
            if (merchant.mVisaAccountId.HasValue)
            {
                responseParameter.MerchantmVisaAccount = mVisaAccountDBHelper.GetmVisaAccount(merchant.mVisaAccountId.Value);
            }
            // Deleted documents are removed in memory after all of them are read.
            responseParameter.MerchantDocuments = MerchantDocumentsDBHelper.GetAllMerchantDocuments(merchant.MerchantRefId).Where(d => !d.IsDeleted).ToList();
            responseParameter.MerchantMPGSAccount = MPGSAccountDBHelper.GetMPGSAccountByMerchantRefId(merchant.MerchantRefId, bankId);
            // The MiGS account list is always empty; no lookup is made.
            responseParameter.MerchantMiGSAccount = new List<MiGSAccountVM>();
            responseParameter.MerchantCyberSourceAccount = CyberSourceAccountDBHelper.GetCyberSourceAccountByMerchantRefId(merchant.MerchantRefId, bankId);
            // Merchants whose parent or aggregator is this one are listed comma-joined, for
            // example "12,15"; the result is an empty string when there are none.
            responseParameter.SubMerchantIds = string.Join(",", MerchantDBHelper.GetAllMerchants()
                .Where(m => m.MerchantParentId == merchant.MerchantRefId || m.AggregatorId == merchant.MerchantRefId)
                .Select(m => m.MerchantRefId));

            var merchantData = MerchantDataDBHelper.GetMerchantDataByMerchantRefId(merchant.MerchantRefId);
            // False when the merchant has no data row.
            responseParameter.IsLockForPipelineApproval = merchantData != null && merchantData.IsLocked;
            // The bank flags are set only when the bank was found; without a configuration row,
            // DomesticRoute and YallaPay stay false.
            if (bank != null)
            {
                var configuration = BankConfigurationDBHelper.GetBankConfigurationByBankId(bankId);
                responseParameter.IsBankDomesticRoute = configuration != null && configuration.DomesticRoute;
                responseParameter.IsBankYallaPay = configuration != null && configuration.YallaPay;
                responseParameter.IsBankMDRExp = SysConfigurationManager.GetConfParamBool(ConfParameterConstants.IsMDRExceptional, bankId);
            }
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
