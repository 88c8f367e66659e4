/*
 * Holds the SMS log search: filters for mobile number, content, gateway, status and date range,
 * the bank, gateway and status dropdown items, and the SearchSmsLog rows.
 */
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace Portal.Areas.LogManagement.ViewModels
{
    public class SmsLogListViewModel : SearchViewModelBase
    {
        public List<SearchSmsLog> SmsLogs { get; set; }

        public List<SelectListItem> BankSelectList { get; set; }

        public List<SelectListItem> GatewaySelectList { get; set; }

        public List<SelectListItem> StatusSelectList { get; set; }

        public string MobileNumber { get; set; }

        public string SmsContent { get; set; }

        /// <summary>
        /// Gateway and Status are strings, so an unset filter is null. BankId below is a long and
        /// reads as 0 when unset.
        /// </summary>
        public string Gateway { get; set; }

        public string Status { get; set; }

        public DateTime? DateFrom { get; set; }

        public DateTime? DateTo { get; set; }

        public long BankId { get; set; }
    }
}
