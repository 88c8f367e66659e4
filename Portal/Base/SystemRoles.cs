namespace Portal.Base
{
    /// <summary>The system roles the controllers authorize by: each is the name of a user kind (Common.Constants.SystemUserType).</summary>
    public static class SystemRoles
    {
        public const string Admin = "Admin";
        public const string AggregatorAccountAdmin = "AggregatorAccountAdmin";
        public const string AggregatorMerchantAdmin = "AggregatorMerchantAdmin";
        public const string BankAdmin = "BankAdmin";
        public const string BankMerchantsAdministrator = "BankMerchantsAdministrator";
        public const string Merchant = "Merchant";
        public const string SysRoleAccountingAdmin = "AccountingAdmin";
        public const string SysRoleBank = "Bank";
        public const string SysRoleBankAuditor = "BankAuditor";
        public const string SysRoleBankFinancial = "BankFinancial";
        public const string SysRoleBankHelpDesk = "BankHelpDesk";
        public const string SysRoleMerchant = "Merchant";
        public const string SysRoleMerchantSupervisor = "MerchantSupervisor";
        public const string SysRoleTerminal = "Terminal";
        public const string SystemRoleMerchantBranch = "MerchantBranch";
    }
}
