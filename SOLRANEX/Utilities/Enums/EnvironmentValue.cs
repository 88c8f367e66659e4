namespace SOLRANEX.Utilities.Enums
{
    /// <summary>The values of the deployment's environment setting (appSettings EnvironmentName) that screens branch on.</summary>
    public static class EnvironmentValue
    {
        /// <summary>
        /// Screens compare the setting with this exact text, so renaming it changes which
        /// deployments match.
        /// </summary>
        public const string CTMS = "CTMS";
    }
}
