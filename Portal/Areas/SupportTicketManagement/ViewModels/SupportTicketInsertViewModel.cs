/*
 * Holds four SelectListItem option lists, for problem types, terminals, severities and merchants,
 * that a view can bind to dropdowns, on top of the fields inherited from SearchViewModelBase.
 */
using Common.DbPropertyLayer;
using Common.Message.SurveyMessages;
using Portal.Areas.ViewModels;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;


namespace Portal.Areas.SupportTicketManagement.ViewModels
{
    public class SupportTicketInsertViewModel : SearchViewModelBase
    {

        public List<SelectListItem> ProblemTypeList { get; set; }
        public List<SelectListItem> TerminalList { get; set; }

        public List<SelectListItem> ServerityList { get; set; }

        public List<SelectListItem> MerchantList { get; set; }

    }
}
