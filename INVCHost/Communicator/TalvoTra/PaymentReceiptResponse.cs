namespace INVCHost.Communicator.Messages.TalvoTra
{
    /// <summary>The insurer's receipt of a policy premium payment.</summary>
    public class PaymentReceiptResponse : GarvirelExternalResponseBase
    {
        public string receiptNumber { get; set; }
    }
}
