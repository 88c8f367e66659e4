namespace Common.Constants
{
    /// <summary>
    /// The kinds of users the approval pipeline tells apart (compared by name with UserProfile.UserType).
    /// </summary>
    public enum UserTypes
    {
        /// <summary>
        /// These are compared by name with UserProfile.UserType, so renaming a member breaks the
        /// match.
        /// </summary>
        Admin = 1,
        BankAdmin = 2,
        Approver = 3,
        BankAggregatorApprover = 4,
        BankMerchantsAdministrator = 5,
        Merchant = 6,
        AggregatorMerchantAdmin = 7,
        AggregatorAccountAdmin = 8
    }
}
