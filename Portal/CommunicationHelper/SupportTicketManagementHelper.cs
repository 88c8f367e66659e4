// The Cube's SupportTicket operations as the portal calls them: each posts its request to the CubeServer dispatcher.
using CTMS.Constants;

namespace CommunicationHelper
{
    /// <summary>Calls the Cube's SupportTicket service (POST {CubeServerUrl}/SupportTicket/{Action}).</summary>
    public partial class SupportTicketManagementHelper : CubeHelperBase
    {
        /// <summary>
        /// Created once at type initialisation and never replaced, since the field is static
        /// readonly; Instance hands this one object to every caller.
        /// </summary>
        private static readonly SupportTicketManagementHelper instance = new SupportTicketManagementHelper();

        public static SupportTicketManagementHelper Instance => instance;

        /// <summary>
        /// Posts under the generic Save action of the SupportTicket service; messages on a ticket
        /// go through DoSaveSupportTicketMessage, which has its own action and SaveTicketMessage
        /// types. No exception is caught, so a failure in Post reaches the caller.
        /// </summary>
        public Common.Message.SupportTicketMessages.SaveSupportTicketRes DoSaveSupportTicket(Common.Message.SupportTicketMessages.SaveSupportTicketReq request)
        {
            return Post<Common.Message.SupportTicketMessages.SaveSupportTicketRes>(Services.SupportTicket, SupportTicketServiceActions.Save, request);
        }

        /// <summary>
        /// The request type is SaveTicketMessageReq, not a SupportTicket-prefixed one.
        /// </summary>
        public Common.Message.SupportTicketMessages.SaveTicketMessageRes DoSaveSupportTicketMessage(Common.Message.SupportTicketMessages.SaveTicketMessageReq request)
        {
            return Post<Common.Message.SupportTicketMessages.SaveTicketMessageRes>(Services.SupportTicket, SupportTicketServiceActions.SaveTicketMessage, request);
        }

        /// <summary>
        /// Reads one ticket under Fetch; SearchSupportTicket posts the Search action with its own
        /// message types.
        /// </summary>
        public Common.Message.SupportTicketMessages.FetchSupportTicketRes FetchSupportTicket(Common.Message.SupportTicketMessages.FetchSupportTicketReq request)
        {
            return Post<Common.Message.SupportTicketMessages.FetchSupportTicketRes>(Services.SupportTicket, SupportTicketServiceActions.Fetch, request);
        }

        public Common.Message.SupportTicketMessages.SearchSupportTicketRes SearchSupportTicket(Common.Message.SupportTicketMessages.SearchSupportTicketReq request)
        {
            return Post<Common.Message.SupportTicketMessages.SearchSupportTicketRes>(Services.SupportTicket, SupportTicketServiceActions.Search, request);
        }
    }
}
