/*
 * Carries one premium payment for a policyNumber as plain strings, with originalAmount and
 * notificationFee kept apart; no field is checked or formatted here, so date and amount formats
 * are up to the caller.
 */
namespace INVCHost.Communicator.Messages.TalvoTra
{
    /// <summary>A policy premium payment reported to the insurer.</summary>
    public class PaymentReceiptRequest
    {
        public string userName { get; set; }

        public string paymentType { get; set; }

        public string policyNumber { get; set; }

        public string receiptDate { get; set; }

        public string originalAmount { get; set; }

        public string notificationFee { get; set; }

        public string terminalId { get; set; }

        public string ccMode { get; set; }

        public string paymentApprovalNumber { get; set; }
    }
}
