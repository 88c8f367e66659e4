/*
 * Invoice inquiry for a merchant's service and biller, with its input values as a list of
 * FieldRecBase records.
 */
using System.Collections.Generic;

namespace INVCHost.Messages
{
    public class InvoiceInq : ServiceBaseRequest
    {
        public long MerchantId { get; set; }
        public long ServiceId { get; set; }
        public long BillerId { get; set; }
        public List<FieldRecBase> Fields { get; set; }
    }
}
