/*
 * Role names as const strings, so they can be used in authorization attribute arguments. The same
 * twelve values appear in RolesNames, so renaming a role means changing both classes. Each value
 * must equal a role name issued at sign-in, or the check never matches.
 */
namespace Portal.Base
{
    /// <summary>The role names the controllers authorize by: each is the name of a user kind (Common.Constants.SystemUserType).</summary>
    public static class RoleConstants
    {
        public const string ACCOUNTING_ADMIN = "AccountingAdmin";
        public const string ADMIN = "Admin";
        public const string AGGREGATOR_ACCOUNT_ADMIN = "AggregatorAccountAdmin";
        public const string AGGREGATOR_MERCHANT_ADMIN = "AggregatorMerchantAdmin";
        public const string BANK = "Bank";
        public const string BANK_AUDITOR = "BankAuditor";
        public const string BANK_FINANCIAL = "BankFinancial";
        public const string BANK_HELP_DESK = "BankHelpDesk";
        public const string MERCHANT = "Merchant";
        public const string MERCHANT_BRANCH = "MerchantBranch";
        public const string MERCHANT_SUPERVISOR = "MerchantSupervisor";
        public const string TERMINAL = "Terminal";
    }
}
