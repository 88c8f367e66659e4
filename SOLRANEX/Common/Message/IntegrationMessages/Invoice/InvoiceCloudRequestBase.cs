using System;

namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// Base of the requests the Cube posts to the invoice host (INVCHost): the sender, its time and the hmac over them.
    /// </summary>
    public class InvoiceCloudRequestBase
    {
        /// <summary>
        /// Set TxnDateTime and the signed fields before computing hmac, since changing them
        /// afterwards breaks the signature.
        /// </summary>
        public string hmac { get; set; }
        public string TxnDateTime { get; set; }
        public string ClientId { get; set; }
    }
}
