namespace Common.Constants
{
    /// <summary>
    /// Exceptional MDR rule types of an MDR template (values kept in MDRTemplate.RuleOrder).
    /// </summary>
    public enum MDRExpRules
    {
        Seasonal = 1,
        Amounts = 2,
        MCC = 3,
        MID = 4,
        Bin = 5,
        Installment = 6
    }
}
