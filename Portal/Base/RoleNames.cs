namespace Portal.Base
{
    /// <summary>The role names the controllers authorize by: each is the name of a user kind (Common.Constants.SystemUserType).</summary>
    public static class RoleNames
    {
        public const string AggregatorAccountAdmin = "AggregatorAccountAdmin";
        public const string AggregatorMerchantAdmin = "AggregatorMerchantAdmin";
        public const string BankAdministrator = "BankAdministrator";
        public const string BankAggregatorApprover = "BankAggregatorApprover";
        public const string BankHelpDesk = "BankHelpDesk";
        public const string BankMerchantsAdministrator = "BankMerchantsAdministrator";
        public const string MerchantAdministrator = "MerchantAdministrator";
        public const string MerchantBranch = "MerchantBranch";
        public const string MerchantSupervisor = "MerchantSupervisor";
    }
}
