/*
 * Holds the audit log search: the user name, bank and optional date range, the bank dropdown
 * items, and the SearchAuditLog rows.
 */
using System;
using System.Collections.Generic;
using Portal.Areas.ViewModels;
using System.Web.Mvc;
using Common.DbPropertyLayer;

namespace Portal.Areas.LogManagement.ViewModels
{
    public class AuditLogsViewModel : SearchViewModelBase
    {
        public string UserName { get; set; }
        /// <summary>
        /// Not nullable, so when no bank is chosen it reads as 0.
        /// </summary>
        public long BankId { get; set; }
        public DateTime? DateFrom { get; set; }
        public DateTime? DateTo { get; set; }
        public List<SearchAuditLog> AuditLogs { get; set; }
        public List<SelectListItem> BankSelectList { get; set; }
    }
}
