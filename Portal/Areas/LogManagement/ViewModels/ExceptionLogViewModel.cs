/*
 * Holds the exception log search: an optional date range and ticket number, plus the ExceptionLog
 * rows that were found.
 */
using System;
using System.Collections.Generic;
using Portal.Areas.ViewModels;
using Common.DbPropertyLayer;

namespace Portal.Areas.LogManagement.ViewModels
{
    public class ExceptionLogViewModel : SearchViewModelBase
    {
        public List<ExceptionLog> ExceptionLogs { get; set; }

        public DateTime? DateFrom { get; set; }

        public DateTime? DateTo { get; set; }

        public long? TicketNo { get; set; }
    }
}
