using System.Collections.Generic;

namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// A biller service (ParentId: its parent service), its amount and fields, as the invoice host exchanges it.
    /// </summary>
    public class ServiceExData
    {
        public long Id { get; set; }
        /// <summary>
        /// Null when the service has no parent service.
        /// </summary>
        public long? ParentId { get; set; }
        public string Name { get; set; }
        public decimal Amount { get; set; }
        public List<FieldExData> Fileds { get; set; }
    }
}
