namespace Common.Constants
{
    /// <summary>
    /// Kinds of payment an MDR applies to, as the int MerchantMDR.MDRType holds them; the values of PaymentCardType.
    /// </summary>
    public static class MerchantMDRType
    {
        /// <summary>
        /// MasterCard carries the number of PaymentCardType.Visa_Master, so one MDR type covers
        /// both schemes.
        /// </summary>
        public const int MasterCard = (int)PaymentCardType.Visa_Master;
        public const int DomesticCard = (int)PaymentCardType.Domestic;
        public const int Wallet = (int)PaymentCardType.Wallet;
        public const int mVisa = (int)PaymentCardType.MVisa;
    }
}
