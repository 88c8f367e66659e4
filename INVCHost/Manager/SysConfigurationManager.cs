using System.Configuration;

namespace INVCHost.Manager
{
    /// <summary>The invoice host's configuration parameters: the appSettings of its Web.config.</summary>
    public static class SysConfigurationManager
    {
        public static string GetConfParameterValue(string name)
        {
            return ConfigurationManager.AppSettings[name];
        }
    }
}
