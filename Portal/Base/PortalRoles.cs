namespace Portal.Base
{
    /// <summary>
    /// The portal roles the controllers authorize by: each is the name of a user kind (Common.Constants.SystemUserType).
    /// The controllers also name this class UserType, SystemRole and SystemRoles (aliases in GlobalUsings.cs).
    /// </summary>
    public static class PortalRoles
    {
        public const string SuperAdmin = "SuperAdmin";
        public const string AccountingAdmin = "AccountingAdmin";
        public const string Admin = "Admin";
        public const string AggregatorAccountAdmin = "AggregatorAccountAdmin";
        public const string AggregatorMerchantAdmin = "AggregatorMerchantAdmin";
        public const string Bank = "Bank";
        public const string BankAdmin = "BankAdmin";
        public const string BankAuditor = "BankAuditor";
        public const string BankFinancial = "BankFinancial";
        public const string BankHelpDesk = "BankHelpDesk";
        public const string BankMerchantReviewer = "BankMerchantReviewer";
        public const string BankMerchantsAdministrator = "BankMerchantsAdministrator";
        public const string Merchant = "Merchant";
        public const string MerchantBranch = "MerchantBranch";
        public const string MerchantSupervisor = "MerchantSupervisor";
        public const string Terminal = "Terminal";
        public const string SysRoleAccountingAdmin = AccountingAdmin;
        public const string SysRoleBank = Bank;
        public const string SysRoleBankAuditor = BankAuditor;
        public const string SysRoleBankFinancial = BankFinancial;
        public const string SysRoleBankHelpDesk = BankHelpDesk;
        public const string SysRoleMerchant = Merchant;
        public const string SysRoleMerchantSupervisor = MerchantSupervisor;
        public const string SysRoleTerminal = Terminal;
        public const string SystemRoleMerchantBranch = MerchantBranch;
        /// <summary>The system's financial administrators: the super admin and the accounting admin.</summary>
        public const string SuperAdminFinancial = SuperAdmin + "," + AccountingAdmin;
    }
}
