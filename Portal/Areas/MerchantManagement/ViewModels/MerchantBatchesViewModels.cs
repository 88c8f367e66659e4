/*
 * Holds merchant, batch and node filters plus two combo-box models for picking a merchant and a
 * terminal when searching SearchMerchantBatch rows.
 */
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;
using Portal.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Portal.Areas.MerchantManagement.ViewModels
{
    public class MerchantBatchesViewModel : SearchViewModelBase
    {
        public List<SearchMerchantBatch> MerchantBatches { get; set; }
        public ComboBoxModel MerchantComboBoxModel { get; set; }
        public ComboBoxModel TerminalComboBoxModel { get; set; }
        public long? MerchantRefId { get; set; }
        /// <summary>
        /// Nullable decimal, so a blank field binds to null.
        /// </summary>
        public decimal? BatchId { get; set; }
        public int? NodeId { get; set; }

    }
}
