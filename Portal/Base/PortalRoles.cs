namespace Portal.Base
{
    /// <summary>The portal roles the controllers authorize by: each is the name of a user kind (Common.Constants.SystemUserType).</summary>
    public static class PortalRoles
    {
        public const string SuperAdmin = "SuperAdmin";
        public const string AccountingAdmin = "AccountingAdmin";
        public const string Admin = "Admin";
        public const string AggregatorAccountAdmin = "AggregatorAccountAdmin";
        public const string AggregatorMerchantAdmin = "AggregatorMerchantAdmin";
        public const string Bank = "Bank";
        public const string BankAdmin = "BankAdmin";
        public const string BankFinancial = "BankFinancial";
        public const string BankMerchantReviewer = "BankMerchantReviewer";
        public const string BankMerchantsAdministrator = "BankMerchantsAdministrator";
        public const string Merchant = "Merchant";
        /// <summary>The system's financial administrators: the super admin and the accounting admin.</summary>
        public const string SuperAdminFinancial = SuperAdmin + "," + AccountingAdmin;
    }
}
