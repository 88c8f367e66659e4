namespace Common.Constants
{
    /// <summary>
    /// Names of the environments the system is deployed in (compared by name with the configured environment).
    /// </summary>
    public enum EnvironmentName
    {
        /// <summary>
        /// Matched by name, so keep every spelling exactly, including Defualt; Dev and DEV are
        /// distinct members.
        /// </summary>
        Defualt,
        Dev,
        Development,
        EGLocal,
        EGProduction,
        Live,
        Local,
        LocalDev,
        Production,
        ReleaseMode,
        Test,
        UAT,
        SAT,
        TestServer,
        TestEnvironment,
        LiveEnvironment,
        ProductionEnv,
        Prod,
        DEV,
        CTMS,
        IntegratedPortals
    }
}
