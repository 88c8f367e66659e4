namespace Portal.Base
{
    /// <summary>The role names (the names of the user kinds, Common.Constants.SystemUserType) the controllers authorize by.</summary>
    public static class MerchantPortalConstants
    {
        public static class Roles
        {
            public const string AggregatorAccountAdmin = "AggregatorAccountAdmin";
            public const string AggregatorMerchantAdmin = "AggregatorMerchantAdmin";
            public const string BankMerchantsAdministrator = "BankMerchantsAdministrator";
            public const string Merchant = "Merchant";
        }
    }
}
