using Common.Constants;

namespace Portal
{
    /// <summary>Role names the portal's controllers authorize with (the user kinds of SystemUserType are the roles).</summary>
    public static class Constants
    {
        public const string AdminRole = nameof(SystemUserType.Admin);
    }
}
