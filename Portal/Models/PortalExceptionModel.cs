/*
 * Error page data: ticket id, authorization flag and message.
 */
using System.Web;

namespace Portal.Models
{
    public class PortalExceptionModel
    {
        public string TicketId { get; set; }
        public bool IsNotAuthorized { get; set; }
        public string ErrorMessage { get; set; }
    }
}
