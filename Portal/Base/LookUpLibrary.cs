namespace Portal.Base
{
    /// <summary>The role names (the names of the user kinds, Common.Constants.SystemUserType) the controllers authorize by.</summary>
    public static class LookUpLibrary
    {
        public static class UserRoles
        {
            public const string BankMerchantsAdministrator = "BankMerchantsAdministrator";
        }
    }
}
