/*
 * Pairs one SearchSupportTicket, exposed as MerchantRequest, with a list of
 * SearchSupportTicketMessage rows for a single view.
 */
using Common.DbPropertyLayer;
using Common.Message.SurveyMessages;
using Portal.Areas.ViewModels;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;


namespace Portal.Areas.SupportTicketManagement.ViewModels
{
    public class TicketMessageListViewModel : SearchViewModelBase
    {

        public SearchSupportTicket MerchantRequest { get; set; }

        public List<SearchSupportTicketMessage> SupportTicketMessages { get; set; }

    }
}
