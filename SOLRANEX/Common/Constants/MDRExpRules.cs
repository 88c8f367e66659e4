namespace Common.Constants
{
    /// <summary>
    /// Exceptional MDR rule types of an MDR template (values kept in MDRTemplate.RuleOrder): the MDR template pages take
    /// BIN (and Tahweel) rules as 1, amount rules as 3 and installment rules as 6.
    /// </summary>
    public enum MDRExpRules
    {
        /// <summary>
        /// The explicit values are stored in RuleOrder, so members must keep their numbers.
        /// </summary>
        Bin = 1,
        Seasonal = 2,
        Amounts = 3,
        MCC = 4,
        MID = 5,
        Installment = 6
    }
}
