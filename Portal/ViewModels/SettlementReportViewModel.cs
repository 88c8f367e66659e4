/*
 * Carries settlement search filters for batch, merchant, terminal, date range, branch and bank,
 * with their option lists and the SearchSettlement result rows, on top of SearchViewModelBase.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using Portal.Areas.ViewModels;
using Common.DbPropertyLayer;
using Portal.Models;
using System.ComponentModel.DataAnnotations;

namespace Portal.ViewModels
{
    public class SettlementReportViewModel : SearchViewModelBase
    {        
        public List< SearchSettlement> SettlementResultList { get; set; }
        /// <summary>
        /// The numeric and date filters are nullable, so an unset one stays null, whereas BankId
        /// defaults to 0.
        /// </summary>
        public int? BatchNumber { get; set; }
        public int? MerchantRefID { get; set; }        
        public decimal? TerminalID { get; set; }
        public DateTime? startDate { get; set; }
        public DateTime? endDate { get; set; }        
        public string MerchantName { get; set; }
        public List<SelectListItem> TerminalList { get; set; }
        public List<SelectListItem> MerchantList { get; set; }
        public Int64? MerchantBranchId { get; set; }

        public ComboBoxModel MerchantBranchModel { get; set; }
        public List<SelectListItem> BankList { get; set; }
        public long BankId { get; set; }
    }
}
