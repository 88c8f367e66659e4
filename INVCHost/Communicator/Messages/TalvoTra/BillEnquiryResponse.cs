/*
 * Bill enquiry result that adds a list of PolicyBill entries to GarvirelExternalResponseBase.
 */
using System.Collections.Generic;

namespace INVCHost.Communicator.Messages.TalvoTra
{
    public class BillEnquiryResponse : GarvirelExternalResponseBase
    {

        public List<PolicyBill> policyList { get; set; }
    }

   
}
