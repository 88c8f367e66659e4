/*
 * Reads configuration parameters by key, either without a bank or for a given bankId. It also
 * lists one bank's parameters, returns single named parameters (per bank or maintenance mode) and
 * reloads everything.
 */
using System.Collections.Generic;
using Common.DbPropertyLayer;

namespace Framework.Interfaces
{
    /// <summary>
    /// Reads the system's configuration parameters (system-wide or per bank).
    /// </summary>
    public interface IConfiguration
    {
        string GetConfParameterValue(string key);

        string GetConfParameterValue(string key, long? bankId);

        bool GetConfParamBool(string key);

        bool GetConfParamBool(string key, long? bankId);

        List<ConfParameter> GetConfParametersByBank(long? bankId);

        ConfParameter GetBankMDRExp(long bankId);

        ConfParameter GetMerchantAppName(long bankId);

        ConfParameter GetDefaultCurrency(long bankId);

        ConfParameter GetMaintenanceMode();

        void ReloadAllConfParameters();
    }
}
