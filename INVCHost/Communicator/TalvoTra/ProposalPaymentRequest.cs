/*
 * Carries a proposal payment as text fields keyed by caseNumber; unlike PaymentReceiptRequest it
 * has one paidAmount with no separate fee, and referenceNumber in place of paymentApprovalNumber.
 */
namespace INVCHost.Communicator.Messages.TalvoTra
{
    /// <summary>A proposal (business case) payment reported to the insurer.</summary>
    public class ProposalPaymentRequest
    {
        public string userName { get; set; }

        public string paymentMethod { get; set; }

        public string caseNumber { get; set; }

        public string paymentDate { get; set; }

        public string paidAmount { get; set; }

        public string terminalId { get; set; }

        public string ccMode { get; set; }

        public string referenceNumber { get; set; }
    }
}
