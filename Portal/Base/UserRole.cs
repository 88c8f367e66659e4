namespace Portal.Base
{
    /// <summary>The user kinds the controllers authorize by: each is the name of a user kind (Common.Constants.SystemUserType).</summary>
    public static class UserRole
    {
        public const string BankFinancial = "BankFinancial";
    }
}
