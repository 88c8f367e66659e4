using System.Collections.Generic;

namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// The biller's services and payment methods, the POS flow and the field that holds the customer's account.
    /// </summary>
    public class FetchBillerRes : InvoiceCloudResponseBase
    {
        public string BillerName { get; set; }
        public string CategoryName { get; set; }
        /// <summary>
        /// FlowMask is kept as the host's text.
        /// </summary>
        public string FlowMask { get; set; }
        /// <summary>
        /// Match this against FieldExData.Id to find the field holding the customer's account.
        /// </summary>
        public long AccountFieldId { get; set; }
        public int Version { get; set; }
        public bool IsCashOutServices { get; set; }
        public List<ServiceExData> Services { get; set; }
        public List<PaymentMethodExData> Payments { get; set; }
    }
}
