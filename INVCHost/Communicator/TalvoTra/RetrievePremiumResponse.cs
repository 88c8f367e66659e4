/*
 * Adds one proposal's details to the common status fields inherited from
 * GarvirelExternalResponseBase; most names match PolicyBill's, keyed by businessCaseNo instead of
 * policyNumber, and all values are strings.
 */
namespace INVCHost.Communicator.Messages.TalvoTra
{
    /// <summary>The insurer's answer to a proposal premium enquiry.</summary>
    public class RetrievePremiumResponse : GarvirelExternalResponseBase
    {
        public string agentNumber { get; set; }

        /// <summary>
        /// Spelled productId here but productID in PolicyBill, so code copying between the two must
        /// map it by hand.
        /// </summary>
        public string productId { get; set; }

        public string productName { get; set; }

        public string sumAssured { get; set; }

        public string lifeAssuredName { get; set; }

        public string businessCaseNo { get; set; }

        public string policyOwnerName { get; set; }

        public string proposalReceivedDate { get; set; }

        public string premiumAmountDue { get; set; }

        public string policyStartDate { get; set; }

        public string premiumFrequency { get; set; }

        public string currency { get; set; }

        public string maturityAge { get; set; }

        public string regionId { get; set; }

        public string annuityTerm { get; set; }
    }
}
