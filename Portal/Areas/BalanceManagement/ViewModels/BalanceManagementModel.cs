/*
 * Holds the filters, dropdown option lists and result rows for a balance-audit search screen,
 * adding them to what SearchViewModelBase already carries.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Common.DbPropertyLayer;
using System.Web.Mvc;
using Portal.Models;
using Portal.Areas.ViewModels;

namespace Portal.Areas.BalanceManagement.ViewModels
{
    public class BalanceManagementModel : SearchViewModelBase
    {
        /// <summary>
        /// Result rows the view shows for the current search.
        /// </summary>
        public List<SearchBalanceAudit> BalanceAudit { get; set; }
        public List<SelectListItem> AuditTypes { get; set; }
        public List<SelectListItem> BankList { get; set; }      
        /// <summary>
        /// Unlike the other filters, BankId is not nullable, so an unset bank binds as 0 rather
        /// than null.
        /// </summary>
        public long BankId { get; set; }
        public long? MerchantRefId { get; set; }
        public int? AuditType { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Merchant picker data, kept apart from the MerchantRefId filter value.
        /// </summary>
        public ComboBoxModel MerchantList { get; set; }
        public int? MethodId { get; set; }
        public int? TransactionTypeId { get; set; }
    }   
}
