namespace Portal.Base
{
    /// <summary>The role names of the user accounts the controllers authorize by: each is the name of a user kind (Common.Constants.SystemUserType).</summary>
    public static class UserAccount
    {
        public const string ACCOUNTINGADMINROLENAME = "AccountingAdmin";
        public const string AGGREGATORACCOUNTROLENAME = "AggregatorAccountAdmin";
        public const string AGGREGATORMERCHANTROLENAME = "AggregatorMerchantAdmin";
        public const string BANKAUDITORROLENAME = "BankAuditor";
        public const string BANKFINANCIALROLENAME = "BankFinancial";
        public const string BANKHELPDESK = "BankHelpDesk";
        public const string BANKROLENAME = "Bank";
        public const string LOCALMERCHANTROLENAME = "Merchant";
        public const string MERCHANTBRANCHROLENAME = "MerchantBranch";
        public const string MERCHANTSUPERVISORROLENAME = "MerchantSupervisor";
        public const string TERMINALROLENAME = "Terminal";
    }
}
