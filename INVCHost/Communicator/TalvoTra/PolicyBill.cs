/*
 * Holds one policy's bill as text only: every field is a string, so callers must parse dates and
 * amounts themselves, and nothing here checks that a value is present or well formed.
 */
namespace INVCHost.Communicator.Messages.TalvoTra
{
    /// <summary>One policy of the insurer's bill enquiry answer (dates dd/MM/yyyy, amounts as text).</summary>
    public class PolicyBill
    {
        public string agentNumber { get; set; }

        public string clientID { get; set; }

        public string productID { get; set; }

        public string productName { get; set; }

        public string sumAssured { get; set; }

        /// <summary>
        /// depositeAmtTillDate, depositeAmtCurrentYr and totalAmtAllowedForYr are kept as given; no
        /// relation between them is checked here.
        /// </summary>
        public string depositeAmtTillDate { get; set; }

        public string depositeAmtCurrentYr { get; set; }

        public string totalAmtAllowedForYr { get; set; }

        public string lifeAssuredName { get; set; }

        public string policyNumber { get; set; }

        public string policyOwnerName { get; set; }

        public string policyStatus { get; set; }

        public string proposalReceivedDate { get; set; }

        public string uniqueNumber { get; set; }

        public string premiumDueDate { get; set; }

        /// <summary>
        /// The amount due and customerNotificationFees are separate fields; nothing in this class
        /// adds them.
        /// </summary>
        public string premiumAmountDue { get; set; }

        public string customerNotificationFees { get; set; }

        public string policyStartDate { get; set; }

        public string policyEndDate { get; set; }

        public string lastPaidAmount { get; set; }

        public string lastPaidDate { get; set; }

        public string premiumFrequency { get; set; }

        public string currency { get; set; }

        public string annuityTerm { get; set; }

        public string maturityAge { get; set; }

        public string regionId { get; set; }
    }
}
