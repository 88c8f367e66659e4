/*
 * The same twelve role names as RoleConstants, under Pascal-case names. As consts they can be
 * joined into an attribute's comma-separated Roles string at compile time. Each role is matched as
 * a whole name, so Admin does not let in AccountingAdmin.
 */
namespace Portal.Base
{
    /// <summary>The role names the controllers authorize by: each is the name of a user kind (Common.Constants.SystemUserType).</summary>
    public static class RolesNames
    {
        public const string AccountingAdmin = "AccountingAdmin";
        public const string Admin = "Admin";
        public const string AggregatorAccountAdmin = "AggregatorAccountAdmin";
        public const string AggregatorMerchantAdmin = "AggregatorMerchantAdmin";
        public const string Bank = "Bank";
        public const string BankAuditor = "BankAuditor";
        public const string BankFinancial = "BankFinancial";
        public const string BankHelpDesk = "BankHelpDesk";
        public const string Merchant = "Merchant";
        public const string MerchantBranch = "MerchantBranch";
        public const string MerchantSupervisor = "MerchantSupervisor";
        public const string Terminal = "Terminal";
    }
}
