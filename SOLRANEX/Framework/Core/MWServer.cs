using Common.Constants;
using Framework.Manager;
using SOLRANEX.HostsCommunicatorEngine;
using System;
using System.Linq;

namespace Framework.Core
{
    /// <summary>
    /// The middleware (Cube) server: the hosts it routes transactions to and the banks with their host orders.
    /// InitMWServer builds both from the database at start-up and again when banks or hosts change, dropping the lookups
    /// cached from the database (merchants, currencies, ...) with them.
    /// </summary>
    public sealed class MWServer
    {
        private static readonly MWServer instance = new MWServer();
        private readonly object initLock = new object();

        private MWServer()
        {
        }

        public static MWServer Instance
        {
            get { return instance; }
        }

        /// <summary>Physical path of the application that hosts the server (where its files are kept).</summary>
        public string ApplicationPath { get; private set; }

        public HostsFactory HostsFactory { get; private set; }

        public BankFactory BankFactory { get; private set; }

        /// <summary>Host id of the MiGS host a failed purchase is sent on to (0 when there is none).</summary>
        public int MiGSHostId { get; private set; }

        public void InitMWServer(string path)
        {
            // Re-initialisations are serialised, so two reloads can never interleave their loads,
            // swaps and disconnects.
            lock (initLock)
            {
                // The cached lookups are reloaded before the hosts and banks, so the loads below
                // read fresh data.
                ApplicationPath = path;
                CacheManager.Instance.Reload();

                var hostsFactory = new HostsFactory();
                hostsFactory.LoadHosts();

                var bankFactory = new BankFactory();
                bankFactory.LoadBanks(hostsFactory);

                // Both factories are fully loaded before they are published, so readers see either
                // the old set or the new one, never a half-loaded one.
                var oldHosts = HostsFactory;
                HostsFactory = hostsFactory;
                BankFactory = bankFactory;

                var migsHost = hostsFactory.HostsList.FirstOrDefault(h => h.MessageFormat == MessageFormat.MiGS);
                // Stays 0 when no loaded host uses the MiGS message format.
                MiGSHostId = migsHost != null ? migsHost.HostID : 0;

                NPSCommunicator.Instance.Refresh(hostsFactory);

                // On the first start there are no old hosts. On later calls their connections are
                // closed only after the new hosts have replaced them.
                if (oldHosts != null)
                {
                    oldHosts.DisconnectAll();
                }

                LogManager.LogMessage(string.Format("MW server initialized at {0}: {1} hosts, {2} banks", path, hostsFactory.HostsList.Count, bankFactory.Banks.Count), SeverityLevel.Info, LogCategory.HostCommunication);
            }
        }
    }
}
