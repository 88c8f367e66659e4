/*
 * Holds a system log search: the date range, event type and subtype filters, the dropdown items
 * for both types, and the SearchSystemLog rows that were found.
 */
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace Portal.Areas.LogManagement.ViewModel
{
    public class SystemLogListViewModel : SearchViewModelBase
    {
        public List<SearchSystemLog> SystemLogs { get; set; }

        public List<SelectListItem> EventTypeList { get; set; }

        public List<SelectListItem> EventSubTypeList { get; set; }

        /// <summary>
        /// Nullable, so either end of the date range can be left unset.
        /// </summary>
        public DateTime? DateTimeFrom { get; set; }

        public DateTime? DateTimeTo { get; set; }

        public int? EventType { get; set; }

        public int? EventSubType { get; set; }
    }
}
