/*
 * Wraps a single SearchSupportTicket record for a view, alongside the base search fields.
 */
using System.Web;
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;

namespace Portal.Areas.SupportTicketManagement.ViewModels
{
    public class SupportTicketViewModel : SearchViewModelBase
    {
        public SearchSupportTicket SupportTicket { get; set; }
    }
}
