namespace INVCHost.Communicator.Messages.TalvoTra
{
    /// <summary>The insurer's bill enquiry: a client's policies (pensionFlag P or NP).</summary>
    public class BillEnquiryRequest
    {
        public string pensionFlag { get; set; }

        public string clientNumber { get; set; }

        public string policyNumber { get; set; }
    }
}
