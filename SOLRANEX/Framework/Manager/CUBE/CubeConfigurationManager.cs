/*
 * Serves configuration parameters from one in-memory list that is loaded from the database on
 * first access and shared by every instance through a static field. Each lookup filters that list
 * by key, by bank id and by whether the entry is a system entry. The string lookup decrypts
 * flagged values and falls back from a bank-specific entry to the global one. The helpers that
 * return a ConfParameter give null when nothing matches and leave parsing to the caller.
 * ReloadAllConfParameters drops the cached list and loads it again, so database changes are only
 * seen after that call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.DbPropertyLayer;
using Framework.Interfaces;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;
using Common.Constants;

namespace Framework.Manager.CUBE
{
    internal class CubeConfigurationManager : IConfiguration
    {
        /// <summary>
        /// Static, so all instances share one cached list; null means it has not been loaded yet or
        /// was cleared by a reload.
        /// </summary>
        private static List<ConfParameter> _allConfParameters;

        public string GetConfParameterValue(string key)
        {
            return GetConfParameterValue(key, null);
        }

        /// <summary>
        /// Searches the bank-specific entry first, then the global one. For example, with key K and
        /// bankId 5, if no entry has BankId 5, the entry for K with BankId null is used. System and
        /// non-system entries both match. Returns an empty string when the list is null, the key is
        /// null or empty, or no entry matches.
        /// </summary>
        public string GetConfParameterValue(string key, long? bankId)
        {
            var allConfig = AllConfParameters;
            if (allConfig != null && !string.IsNullOrEmpty(key))
            {
                var conf = allConfig.FirstOrDefault(p => p.BankId == bankId && p.ParamKey == key);
                
                if (conf != null)
                {
                    // The cached list keeps the stored value, so an encrypted value is decrypted
                    // again on every read.
                    return conf.IsEncrypted ? RC5DataEncryption.DecryptData(conf.ParamValue) : conf.ParamValue;
                }
                // With a null bankId the first query already searched the global entries, so the
                // fallback is only needed for a real bank id.
                if (bankId != null)
                {
                    conf = allConfig.FirstOrDefault(p => p.BankId == null && p.ParamKey == key);    
                    if (conf != null)
                    {
                        return conf.IsEncrypted ? RC5DataEncryption.DecryptData(conf.ParamValue) : conf.ParamValue;
                    }
                }                
            }
            return string.Empty;
        }

        public bool GetConfParamBool(string key)
        {
            bool bValue;
            // TryParse leaves false for an empty or unparseable value, so a missing key reads as
            // false; "True" and "true" both parse.
            bool.TryParse(GetConfParameterValue(key, null), out bValue);
            return bValue;
        }

        public bool GetConfParamBool(string key, long? bankId)
        {
            bool bValue;
            bool.TryParse(GetConfParameterValue(key, bankId), out bValue);
            return bValue;
        }

        /// <summary>
        /// Returns null rather than an empty list when the cache is null. System entries are
        /// excluded, and a null bankId returns the global non-system entries.
        /// </summary>
        public List<ConfParameter> GetConfParametersByBank(long? bankId)
        {
            List<ConfParameter> confParameters = null;
            var allConfig = AllConfParameters;
            
            if (allConfig != null)
            {
                confParameters = allConfig.Where(p => p.BankId == bankId && !p.IsSystem).ToList();
            }
            return confParameters;
        }

        public ConfParameter GetBankMDRExp(long bankId)
        {
            ConfParameter conf = null;

            if (AllConfParameters != null)
            {
                // Matches only a non-system entry for exactly this bank, with no fallback to a
                // global entry.
                conf = AllConfParameters.FirstOrDefault(s => !s.IsSystem && s.ParamKey == ConfParameterConstants.IsMDRExceptional && s.BankId == bankId);
            }
            return conf;
        }
        public ConfParameter GetCutoverNPS()
        {
            ConfParameter conf = null;

            if (AllConfParameters != null)
            {
                // The cutover entries are system entries without a bank id, so a bank-specific row
                // with the same key is ignored.
                conf = AllConfParameters.FirstOrDefault(s => s.IsSystem && s.ParamKey == ConfParameterConstants.CutoverNPSEnvVar && !s.BankId.HasValue);
            }
            return conf;
        }

        public ConfParameter GetCutoverDRAVOLIN()
        {
            ConfParameter conf = null;

            if (AllConfParameters != null)
            {
                conf = AllConfParameters.FirstOrDefault(s => s.IsSystem && s.ParamKey == ConfParameterConstants.CutoverDRAVOLINEnvVar && !s.BankId.HasValue);
            }
            return conf;
        }

        public ConfParameter GetCutoverSYRINEX()
        {
            ConfParameter conf = null;

            if (AllConfParameters != null)
            {
                conf = AllConfParameters.FirstOrDefault(s => s.IsSystem && s.ParamKey == ConfParameterConstants.CutoverSYRINEXEnvVar && !s.BankId.HasValue);
            }
            return conf;
        }

        public ConfParameter GetMerchantAppName(long bankId)
        {
            ConfParameter conf = null;

            if (AllConfParameters != null)
            {
                // Unlike the cutover lookups, this has no system filter, so either kind of entry
                // for the bank matches.
                conf = AllConfParameters.FirstOrDefault(s => s.ParamKey == ConfParameterConstants.MerchantAppName && s.BankId == bankId);
            }
            return conf;
        }

        public ConfParameter GetDefaultCurrency(long bankId)
        {
            ConfParameter conf = null;

            if (AllConfParameters != null)
            {
                conf = AllConfParameters.FirstOrDefault(s => s.ParamKey == ConfParameterConstants.DefaultCurrencyCode && s.BankId == bankId);
            }
            return conf;
        }

        /// <summary>
        /// IP and port are looked up separately with no bank filter, so either can be an empty
        /// string while the other is set. Values are taken as stored, without the decryption that
        /// GetConfParameterValue applies.
        /// </summary>
        public Tuple<string, string> P2MmVisaTcpListener()
        {
            var ip = string.Empty;
            var port = string.Empty;

            if (AllConfParameters != null)
            {
                var Mmvisa_ip = AllConfParameters.FirstOrDefault(s => s.IsSystem && s.ParamKey == mVisaConstants.P2MmVisaTcpListenerIP);
                if (Mmvisa_ip != null)
                {
                    ip = Mmvisa_ip.ParamValue;
                }

                var Mmvisa_port = AllConfParameters.FirstOrDefault(s => s.IsSystem && s.ParamKey == mVisaConstants.P2MmVisaTcpListenerPort);
                if (Mmvisa_port != null)
                {
                    port = Mmvisa_port.ParamValue;
                }
            }

            return new Tuple<string, string>(ip, port);
        }

        /// <summary>
        /// Loads lazily. If the database helper returns null, the field stays null and the next
        /// access queries again, while every lookup treats the null list as "no match".
        /// </summary>
        private static List<ConfParameter> AllConfParameters
        {
            get
            {
                if (_allConfParameters == null)
                {
                    _allConfParameters = ConfParamDBHelper.GetAllConfParameters();
                }
                return _allConfParameters;
            }
            set { _allConfParameters = value; }
        }

        /// <summary>
        /// Clearing the field and then reading the property forces the reload now instead of on the
        /// next lookup.
        /// </summary>
        public void ReloadAllConfParameters()
        {
            AllConfParameters = null;

            // The discarded read exists only to run the getter's load.
            var _ = AllConfParameters;
        }

        public ConfParameter GetNPSListnerEnabled()
        {
            ConfParameter conf = null;

            if (AllConfParameters != null)
            {
                conf = AllConfParameters.FirstOrDefault(s => s.IsSystem && s.ParamKey == ConfParameterConstants.NPSListnerEnabled && !s.BankId.HasValue);
            }
            return conf;
        }

        public ConfParameter GetNPSIsLogoff()
        {
            ConfParameter conf = null;

            if (AllConfParameters != null)
            {
                conf = AllConfParameters.FirstOrDefault(s => s.IsSystem && s.ParamKey == ConfParameterConstants.NPSIsLogoff && !s.BankId.HasValue);
            }
            return conf;
        }

        public ConfParameter GetSYRINEXIsLogoff()
        {
            ConfParameter conf = null;

            if (AllConfParameters != null)
            {
                conf = AllConfParameters.FirstOrDefault(s => s.IsSystem && s.ParamKey == ConfParameterConstants.SYRINEXIsLogoff && !s.BankId.HasValue);
            }
            return conf;
        }

        public ConfParameter GetDRAVOLINIsLogoff()
        {
            ConfParameter conf = null;

            if (AllConfParameters != null)
            {
                conf = AllConfParameters.FirstOrDefault(s => s.IsSystem && s.ParamKey == ConfParameterConstants.DRAVOLINIsLogoff && !s.BankId.HasValue);
            }
            return conf;
        }

        public bool EnableMultiRefundTransactionPerBank(long bankId)
        {
            // Stays false when the cache is null, no non-system entry exists for the bank, or the
            // value does not parse as a boolean.
            bool convertData = false;
            if (AllConfParameters != null)
            {
                var conf = AllConfParameters.FirstOrDefault(s => (!s.IsSystem && (s.ParamKey == ConfParameterConstants.EnableMultiRefundTransactionPerBank && s.BankId == bankId)));
                if (conf != null)
                {
                    bool.TryParse(conf.ParamValue, out convertData);
                }
            }
            return convertData;
        }

        public ConfParameter GetMaintenanceMode()
        {
            ConfParameter conf = null;

            if (AllConfParameters != null)
            {
                conf = AllConfParameters.FirstOrDefault(s => s.IsSystem && s.ParamKey == ConfParameterConstants.MaintenanceMode && !s.BankId.HasValue);
            }
            return conf;
        }
        public ConfParameter GetSettlementMode(long bankId)
        {
            ConfParameter conf = null;

            if (AllConfParameters != null)
            {
                // Only the non-system settlement entry for this exact bank is returned.
                conf = AllConfParameters.FirstOrDefault(s => (!s.IsSystem && s.ParamKey == ConfParameterConstants.IsSettlementMode) && s.BankId == bankId);
            }
            return conf;
        }

        public List<ConfParameter> GetSettlementModeForAllBanks()
        {
            List<ConfParameter> confParameters = null;
            var allConfig = AllConfParameters;

            if (allConfig != null)
            {
                // Keeps every bank-specific settlement entry, system or not, and leaves out global
                // entries that have no bank id.
                confParameters = allConfig.Where(p => p.ParamKey == ConfParameterConstants.IsSettlementMode && p.BankId != null).ToList();
            }
            return confParameters;
        }
    }
}
