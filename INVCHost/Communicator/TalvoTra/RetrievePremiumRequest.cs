namespace INVCHost.Communicator.Messages.TalvoTra
{
    /// <summary>The insurer's proposal (business case) premium enquiry.</summary>
    public class RetrievePremiumRequest
    {
        public string CaseNo { get; set; }
    }
}
