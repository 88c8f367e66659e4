namespace Portal.Base
{
    /// <summary>The user groups the controllers authorize by: each is the name of a user kind (Common.Constants.SystemUserType).</summary>
    public static class UserGroup
    {
        public const string Admin = "Admin";
        public const string BankAdmin = "BankAdmin";
        public const string BankMerchantsAdministrator = "BankMerchantsAdministrator";
    }
}
