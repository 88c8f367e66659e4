/*
 * Writes a CSV of MDR rows for every merchant that a merchant search finds, through the base
 * class's export path. Execute runs the search with the request's filters, stores the hits in a
 * field and then calls CallGetAndSaveExportFile, which leads to GetExportFile. GetExportFile reads
 * that field, loads each merchant in full to get its settlement id, and appends one line for each
 * MDR row of that settlement. Because the field links the two methods, GetExportFile depends on
 * Execute having run first on the same instance.
 */
using System.Collections.Generic;
using System.Text;
using Common.DbPropertyLayer;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>
    /// Merchant/GetMerchantMDRData: the CSV export of the MDR of the merchants the request names (as the merchant search
    /// does): a line a merchant's MDR of a terminal type and card type, with its MDR template.
    /// </summary>
    public class GetMerchantMDRData : GetMerchantMDRData<GetMerchantExceptionalReq, GetMerchantExceptionalRes>
    {
    }

    public class GetMerchantMDRData<T, R> : TransformOperationBase<T, R>
        where T : GetMerchantExceptionalReq, new()
        where R : GetMerchantExceptionalRes, new()
    {
        /// <summary>
        /// Execute sets this field and GetExportFile reads it; it is null until Execute runs.
        /// </summary>
        private List<SearchMerchantGrid> merchants;

        public override string ReportFileName => "MerchantsMDRReport";

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Every filter is copied into the merchant search, and DisplayLength int.MaxValue
            // takes all hits in one page. MerchantStatus only drives IsDeleted: it is true when
            // the status equals Deleted, and null otherwise, so deleted state is not filtered.
            merchants = MerchantDBHelper.SearchMerchants(new SearchMerchantReq
            {
                BankId = requestParameter.BankId,
                MerchantRefId = requestParameter.MerchantRefId,
                MerchantId = requestParameter.MerchantId,
                Name = requestParameter.Name,
                AcquirerId = requestParameter.AcquirerId,
                CategoryCodeId = requestParameter.CategoryCodeId,
                IsActive = requestParameter.IsActive,
                IsDeleted = requestParameter.MerchantStatus == (int)Common.Constants.MerchantStatusEnum.Deleted ? true : (bool?)null,
                MerchantParentId = requestParameter.MerchantParentId,
                AggregatorId = requestParameter.AggregatorId,
                BulkMerchantMasterId = requestParameter.BulkMerchantMasterId,
                TerminalNodeId = requestParameter.TerminalNodeId,
                CreationDateFrom = requestParameter.CreationDateFrom,
                CreationDateTo = requestParameter.CreationDateTo,
                UpdatedDateFrom = requestParameter.UpdatedDateFrom,
                UpdatedDateTo = requestParameter.UpdatedDateTo,
                DisplayLength = int.MaxValue
            });
            // This builds and saves the CSV, so it must stay after merchants is assigned.
            CallGetAndSaveExportFile(requestParameter, responseParameter);
            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var exportFile = new StringBuilder();
            // The nine header columns match the order of the values joined for each line below.
            exportFile.AppendLine("Merchant ID,Merchant Name,MDR Template,Terminal Type,MDR Type,MDR %,MDR Flat,Min MDR,Max MDR");
            foreach (var m in merchants)
            {
                // The search row does not carry the settlement id, so each merchant is read again:
                // one database read per merchant plus one for its MDRs.
                var merchant = MerchantDBHelper.GetMerchant(m.MerchantRefId, true);
                // A merchant that is not found, or has no settlement id, adds no lines instead of
                // failing the export.
                var mdrs = merchant != null && merchant.SettlementId.HasValue
                    ? MerchantMDRDBHelper.GetMerchantMDRByMerchantSettlementId(merchant.SettlementId.Value, null) : new List<MerchantMDR>();
                foreach (var mdr in mdrs)
                {
                    // MerchantId is written without decimals, for example 1001. The name and
                    // template go through UnicodeSpecialCharacters, and the MDR values use default
                    // formatting.
                    exportFile.AppendLine(string.Join(",", m.MerchantId.ToString("0"), m.MerchantName.UnicodeSpecialCharacters(),
                        m.TemplateName.UnicodeSpecialCharacters(), mdr.TerminalTypeId, mdr.MDRType, mdr.MDRValue, mdr.MDRFlat, mdr.MinMDRLimits, mdr.MaxMDRLimits));
                }
            }
            return exportFile;
        }
    }
}
