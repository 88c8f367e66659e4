namespace Portal.Base
{
    /// <summary>The ASP.NET role names the controllers authorize by: each is the name of a user kind (Common.Constants.SystemUserType).</summary>
    public static class CtmsConstants
    {
        public const string ASPNetRoles_BankMerchantsAdministrator = "BankMerchantsAdministrator";
    }
}
