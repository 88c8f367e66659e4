// Stand-in for Enterprise Library's Data block: creates a Database from a named connection string of the config file.
using System.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public class DatabaseProviderFactory
    {
        public Database Create(string name)
        {
            var setting = ConfigurationManager.ConnectionStrings[name];
            if (setting == null)
            {
                throw new ConfigurationErrorsException("Connection string '" + name + "' is not configured.");
            }
            // Unlike Enterprise Library, which picks the Database type from the setting's
            // providerName, this stub ignores the provider.
            return new Database(setting.ConnectionString);
        }
    }
}
