namespace Portal.Base
{
    /// <summary>The system roles the controllers authorize by: each is the name of a user kind (Common.Constants.SystemUserType).</summary>
    public static class SystemRole
    {
        public const string Admin = "Admin";
        public const string AggregatorAccountAdmin = "AggregatorAccountAdmin";
        public const string AggregatorMerchantAdmin = "AggregatorMerchantAdmin";
        public const string BankAdmin = "BankAdmin";
        public const string BankMerchantsAdministrator = "BankMerchantsAdministrator";
        public const string Merchant = "Merchant";
    }
}
