namespace Common.Constants
{
    /// <summary>
    /// Kinds of payment an MDR applies to (MerchantMDR.MDRType).
    /// </summary>
    public enum PaymentCardType
    {
        /// <summary>
        /// MerchantMDRType copies these numbers as int constants.
        /// </summary>
        Visa_Master = 1,
        Domestic = 2,
        Wallet = 3,
        MVisa = 4
    }
}
