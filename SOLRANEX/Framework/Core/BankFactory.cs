/*
 * Builds an in-memory map from bank id to the host ids each bank tries, in order, for e-commerce
 * and for POS, by turning the host reference ids in each bank's cached configuration into router
 * host ids through the loaded hosts. LoadBanks needs the HostsFactory already loaded, because
 * references to hosts it does not hold are dropped. GetBank reads the map and never answers null.
 */
using Common.DbPropertyLayer;
using Framework.Manager;
using SOLRANEX.DBHelper;
using System.Collections.Generic;
using System.Linq;

namespace Framework.Core
{
    /// <summary>
    /// The banks of the system with their host orders (BankConfiguration.Ecommerce_HostOrder / POS_HostOrder hold
    /// "|"-separated host reference ids; the router works with host ids).
    /// </summary>
    public class BankFactory
    {
        public Dictionary<long, BankCommunicator> Banks { get; private set; }

        public BankFactory()
        {
            Banks = new Dictionary<long, BankCommunicator>();
        }

        public void LoadBanks(HostsFactory hostsFactory)
        {
            // The map is built apart and swapped in whole at the end, so a bank removed from the
            // database disappears on reload.
            var banks = new Dictionary<long, BankCommunicator>();
            foreach (var bank in BankDBHelper.GetAllBanks())
            {
                // A bank without cached configuration gets empty host orders.
                var configuration = CacheManager.Instance.GetBankConfiguration(bank.Id);
                banks[bank.Id] = new BankCommunicator
                {
                    BankId = bank.Id,
                    HostsOrderEcommerce = ToHostIds(configuration != null ? configuration.Ecommerce_HostOrder : null, hostsFactory),
                    HostsOrderPOS = ToHostIds(configuration != null ? configuration.POS_HostOrder : null, hostsFactory)
                };
            }

            Banks = banks;
        }

        /// <summary>The bank's host orders (empty when the bank is unknown).</summary>
        public BankCommunicator GetBank(long? bankId)
        {
            BankCommunicator bank;
            if (bankId.HasValue && Banks.TryGetValue(bankId.Value, out bank))
            {
                return bank;
            }

            // Unknown or null bank id: a fresh object with empty lists on each call, so callers
            // find no host to try.
            return new BankCommunicator { BankId = bankId.GetValueOrDefault(), HostsOrderEcommerce = new List<int>(), HostsOrderPOS = new List<int>() };
        }

        private static List<int> ToHostIds(string hostOrder, HostsFactory hostsFactory)
        {
            var hostIds = new List<int>();
            if (string.IsNullOrWhiteSpace(hostOrder))
            {
                return hostIds;
            }

            // Example: "3|x|5|3" with host reference 3 mapped to host id 1 and 5 to id 2 gives [1,
            // 2]. The text "x" fails to parse and is skipped, unknown references are skipped, and
            // a repeated host keeps its first place.
            foreach (var part in hostOrder.Split('|'))
            {
                int hostRefId;
                if (!int.TryParse(part.Trim(), out hostRefId))
                {
                    continue;
                }

                var host = hostsFactory.HostsList.FirstOrDefault(h => h.HostRefId == hostRefId);
                if (host != null && !hostIds.Contains(host.HostID))
                {
                    hostIds.Add(host.HostID);
                }
            }

            return hostIds;
        }
    }
}
