/*
 * Groups a reference and an account name with the ServiceData entries for that account.
 */
using System.Collections.Generic;
using Common.Constants;

namespace INVCHost.Messages
{
    public class InvoiceRequestAcount
    {
        public string Reference { get; set; }
        public string AccountName { get; set; }
        public List<ServiceData> Services { get; set; }
    }
}
