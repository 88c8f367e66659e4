/*
 * Common reply fields: a success flag, a message and an error ticket number.
 */
using System.Web;

namespace INVCHost.Messages
{
    public class ServiceBaseResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public long ErrorTicket { get; set; }


    }
}
