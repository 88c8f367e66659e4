/*
 * Gives the rest of the program static access to configuration parameters by forwarding every call
 * to one IConfiguration instance. That instance is created once, when the class is first used, and
 * all callers share it. Reads through any method and a reload through ReloadAllConfParameters
 * therefore act on the same object. The overloads that take bankId pass it on unchanged, null
 * included.
 */
using System.Collections.Generic;
using Common.DbPropertyLayer;
using Framework.Interfaces;
using Framework.Manager.CUBE;

namespace Framework.Manager
{
    /// <summary>
    /// The system's configuration parameters, system-wide or per bank (read and cached by CubeConfigurationManager).
    /// </summary>
    public static class SysConfigurationManager
    {
        /// <summary>
        /// The static initializer builds this before the first call. If its constructor throws,
        /// every later call to this class fails with TypeInitializationException.
        /// </summary>
        private static readonly IConfiguration configuration = new CubeConfigurationManager();

        public static string GetConfParameterValue(string key)
        {
            return configuration.GetConfParameterValue(key);
        }

        public static string GetConfParameterValue(string key, long? bankId)
        {
            return configuration.GetConfParameterValue(key, bankId);
        }

        public static bool GetConfParamBool(string key)
        {
            return configuration.GetConfParamBool(key);
        }

        public static bool GetConfParamBool(string key, long? bankId)
        {
            return configuration.GetConfParamBool(key, bankId);
        }

        public static List<ConfParameter> GetConfParametersByBank(long? bankId)
        {
            return configuration.GetConfParametersByBank(bankId);
        }

        public static ConfParameter GetBankMDRExp(long bankId)
        {
            return configuration.GetBankMDRExp(bankId);
        }

        public static ConfParameter GetMerchantAppName(long bankId)
        {
            return configuration.GetMerchantAppName(bankId);
        }

        public static ConfParameter GetDefaultCurrency(long bankId)
        {
            return configuration.GetDefaultCurrency(bankId);
        }

        public static ConfParameter GetMaintenanceMode()
        {
            return configuration.GetMaintenanceMode();
        }

        public static void ReloadAllConfParameters()
        {
            configuration.ReloadAllConfParameters();
        }
    }
}
