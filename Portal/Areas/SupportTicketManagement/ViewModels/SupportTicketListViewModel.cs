/*
 * Holds the filters and results of a support ticket search. Most filters pair a selected value
 * with the SelectListItem list a view offers for it, and SupportTickets carries the matched rows.
 * The dates and the branch id are nullable so they can stay unset, while the other ids and numbers
 * default to zero when nothing is bound.
 */
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;
using Portal.Models;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace Portal.Areas.SupportTicketManagement.ViewModels
{
    public class SupportTicketListViewModel : SearchViewModelBase
    {

        public string TicketNumber { get; set; }
        public List<SearchSupportTicket> SupportTickets { get; set; }

        public List<SelectListItem> StatusTypeList { get; set; }

        public int ProblemTypeId { get; set; }
        public List<SelectListItem> ProblemTypeList { get; set; }

        public long CreatorId { get; set; }
        public List<SelectListItem> CreatorList { get; set; }

        public int OpenDurationValue { get; set; }
        public List<SelectListItem> OpenDurationValuesList { get; set; }
        public int OpenDurationType { get; set; }
        public List<SelectListItem> OpenDurationTypeList { get; set; }
        public long MerchantRefId { get; set; }
        public List<SelectListItem> MerchantList { get; set; }
        public long TerminalNodeId { get; set; }
        public List<SelectListItem> TerminalList { get; set; }

        public int ServerityId { get; set; }
        public List<SelectListItem> ServerityList { get; set; }

        /// <summary>
        /// Date range bounds; null means that bound was not supplied.
        /// </summary>
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public long? MerchantBranchId { get; set; }

        public ComboBoxModel MerchantBranchModel { get; set; }
    }
}
