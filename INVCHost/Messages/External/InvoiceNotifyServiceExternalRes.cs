/*
 * A biller's acknowledgement of a payment notification: status code and message.
 */
using System.Runtime.Serialization;

namespace INVCHost.Messages.External
{
    public class InvoiceNotifyServiceExternalRes
    {
        [DataMember]
        public int StatusCode { get; set; }
        [DataMember]
        public string Message { get; set; }
    }
}
