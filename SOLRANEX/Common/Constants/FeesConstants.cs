/*
 * Numbers the fee categories and fee types. Each channel's fee types take their own band of tens:
 * card 1 to 3, Tahweel 11 to 12, mVisa 21 to 22, Meeza 31 to 32, SMS 41 and subscription 51. For
 * example, a TypeValue of 22 can only be mVisa_Refund.
 */
namespace Common.Constants
{
    /// <summary>
    /// The fees a bank has: their categories (Fees.Type) and, per channel, the fee types (Fees.TypeValue, disjoint between channels).
    /// </summary>
    public static class FeesConstants
    {
        public enum FeesCategoryType
        {
            /// <summary>
            /// Both categories are cast from FeesType (TransactionFee 0, SMS 1), so changing
            /// FeesType changes these values too.
            /// </summary>
            Transaction_Fees = (int)FeesType.TransactionFee,
            Subscription_Fees = (int)FeesType.SMS
        }

        public enum FessPosTransactionType
        {
            Card_Sale = 1,
            Card_Void = 2,
            Card_Refund = 3
        }

        public enum FessTahweelTransactionType
        {
            Tahweel_Sale = 11,
            Tahweel_Refund = 12
        }

        public enum FessmVisaTransactionType
        {
            mVisa_Sale = 21,
            mVisa_Refund = 22
        }

        public enum FessMeezaTransactionType
        {
            Meeza_Sale = 31,
            Meeza_Refund = 32
        }

        public enum FeesSMSType
        {
            Transaction_SMS = 41
        }

        public enum FessSubscriptionType
        {
            Monthly_Subscription = 51
        }
    }
}
