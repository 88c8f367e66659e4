/*
 * Holds a single shared instance that is created lazily on first access to Instance. Its
 * constructor runs Reload, which gives each lookup list a fresh Lazy that reads its table on first
 * use and empties the per-bank configuration cache. Bank configurations are cached one bank at a
 * time, as they are asked for. Transaction type ids and names are resolved through
 * TransactionTypeUtility's name-to-id map, with the cached type list as the fallback for names.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace Framework.Manager
{
    /// <summary>
    /// Lookups the middleware reads on every transaction, loaded from the database once and kept in memory,
    /// and the bulk approvals being run.
    /// </summary>
    public class CacheManager
    {
        /// <summary>
        /// Lazy's default thread-safe mode creates exactly one CacheManager, even when several
        /// threads touch Instance at once.
        /// </summary>
        private static readonly Lazy<CacheManager> instance = new Lazy<CacheManager>(() => new CacheManager());

        public static CacheManager Instance
        {
            get { return instance.Value; }
        }

        /// <summary>
        /// These fields are not readonly because Reload replaces them; a caller that already holds
        /// a list keeps the old one.
        /// </summary>
        private Lazy<List<Country>> countries;
        private Lazy<List<Currency>> currencies;
        private Lazy<List<State>> states;
        private Lazy<List<Merchant>> merchants;
        private Lazy<List<MerchantCategoryCode>> merchantCategoryCodes;
        private Lazy<List<TransactionResponseCode>> transactionResponses;
        private Lazy<List<LookupTransactionType>> transactionTypes;
        private Lazy<List<ActionCodeMada>> actionCodesMada;
        /// <summary>
        /// Only non-null configurations are stored here, so a bank with no configuration row is
        /// read from the database again on every call.
        /// </summary>
        private readonly ConcurrentDictionary<long, BankConfiguration> bankConfigurations = new ConcurrentDictionary<long, BankConfiguration>();

        private CacheManager()
        {
            // Reload only creates the Lazy wrappers, so no table is read until a list is first
            // used.
            Reload();
        }

        /// <summary>Bulk approvals being executed now (one run per bulk at a time).</summary>
        public List<BulkApprovalMaster> BulkApprovalMasterList { get; } = new List<BulkApprovalMaster>();

        /// <summary>
        /// Each list property returns the same List instance to every caller, so a change made
        /// through one caller is seen by all.
        /// </summary>
        public List<Country> CountryList
        {
            get { return countries.Value; }
        }

        public List<Currency> CurrencyList
        {
            get { return currencies.Value; }
        }

        public List<State> StateList
        {
            get { return states.Value; }
        }

        public List<Merchant> MerchantList
        {
            get { return merchants.Value; }
        }

        public List<MerchantCategoryCode> MerchantCategoryCodeList
        {
            get { return merchantCategoryCodes.Value; }
        }

        public List<TransactionResponseCode> TransactionResponseList
        {
            get { return transactionResponses.Value; }
        }

        public List<LookupTransactionType> TransactionTypesList
        {
            get { return transactionTypes.Value; }
        }

        /// <summary>Drops the loaded lookups; each is read again on its next use.</summary>
        public void Reload()
        {
            // Each Load wraps its read in a new Lazy. If a read throws, Lazy caches the exception
            // and every later .Value rethrows it until Reload runs again.
            countries = Load(CountryDBHelper.GetCountry);
            currencies = Load(CurrencyDBHelper.GetAllCurrencies);
            states = Load(StateDBHelper.GetAllState);
            merchants = Load(MerchantDBHelper.GetAllMerchants);
            merchantCategoryCodes = Load(MerchantCategoryCodeDBHelper.GetAllMerchantCategoryCodes);
            transactionResponses = Load(TransactionResponseCodeDBHelper.GetAllTransactionResponseCodes);
            transactionTypes = Load(TransactionTypeLookupDBHelper.GetLookupTransactionTypes);
            actionCodesMada = Load(ActionCodeMadaDBHelper.GetAllActionCodeMada);
            // Cleared here too, so after a Reload every bank's configuration is read again on its
            // next use.
            bankConfigurations.Clear();
        }

        /// <summary>Drops the bank's cached configuration (it was saved): its next use reads it again.</summary>
        public void ForgetBankConfiguration(long bankId)
        {
            // TryRemove does nothing when the bank is not cached.
            bankConfigurations.TryRemove(bankId, out _);
        }

        public BankConfiguration GetBankConfiguration(long bankId)
        {
            BankConfiguration configuration;
            // Two threads that miss at the same time both read the database, and the later write
            // wins; both results are the same row.
            if (bankConfigurations.TryGetValue(bankId, out configuration))
            {
                return configuration;
            }
            configuration = BankConfigurationDBHelper.GetBankConfigurationByBankId(bankId);
            if (configuration != null)
            {
                bankConfigurations[bankId] = configuration;
            }
            return configuration;
        }

        public ActionCodeMada GetActionCodeMada(string actionCode)
        {
            // Linear search with ordinal string equality; returns the first match, or null when
            // there is none.
            return actionCodesMada.Value.FirstOrDefault(a => a.ActionCode == actionCode);
        }

        /// <summary>The lookup transaction type (TransactionTypeLookup id) of an ISO message type and processing code.</summary>
        public int WrapTransactionLookup(int messageTypeId, int processingCode, bool isOffline, string messageFormat)
        {
            // Returns 0 when the utility gives no name for the message, or the name is not in the
            // lookup map.
            var name = TransactionTypeUtility.WrapTransactionType(messageTypeId, processingCode, isOffline, messageFormat);
            int lookupId;
            if (name != null && TransactionTypeUtility.TransactionTypeLookupList().TryGetValue(name, out lookupId))
            {
                return lookupId;
            }
            return 0;
        }

        /// <summary>The display name of a lookup transaction type.</summary>
        public string WrapTransactionTypeName(int transactionTypeId, CUBELang language)
        {
            // FirstOrDefault over the map's pairs gives a default pair with a null Key when no
            // entry has this id, which is why Key is tested. If several names share an id, the
            // first one in enumeration order is used.
            var lookup = TransactionTypeUtility.TransactionTypeLookupList().FirstOrDefault(t => t.Value == transactionTypeId);
            if (lookup.Key != null)
            {
                return lookup.Key;
            }
            var type = TransactionTypesList.FirstOrDefault(t => t.TransactionTypeId == transactionTypeId);
            // The last fallback is the id as text; for example, an unknown id 42 yields "42".
            return type == null ? transactionTypeId.ToString() : type.TransactionTypeName;
        }

        private static Lazy<List<T>> Load<T>(Func<List<T>> read)
        {
            // A read that returns null becomes an empty list, so the list properties never hand
            // out null.
            return new Lazy<List<T>>(() => read() ?? new List<T>());
        }
    }
}
