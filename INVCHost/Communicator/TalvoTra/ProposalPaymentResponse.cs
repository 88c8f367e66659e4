namespace INVCHost.Communicator.Messages.TalvoTra
{
    /// <summary>The insurer's receipt of a proposal payment.</summary>
    public class ProposalPaymentResponse : GarvirelExternalResponseBase
    {
        public string receiptNumber { get; set; }
    }
}
