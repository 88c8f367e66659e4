/*
 * Builds the list of host communicators from the enabled host records and answers lookups by host
 * id. LoadHosts creates one communicator per record through CreateCommunicator, which copies the
 * record's address, credentials and timeouts onto it. It then swaps in the whole list at the end,
 * so readers see either the old list or the complete new one. DisconnectAll closes each
 * communicator in turn.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Framework.Manager;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Framework.Core
{
    /// <summary>
    /// The hosts the Cube routes to: one communicator per host record, built from its message type and format and
    /// configured with its address.
    /// </summary>
    public class HostsFactory
    {
        /// <summary>
        /// Replaced as a whole by LoadHosts rather than edited in place, and empty until the first
        /// call.
        /// </summary>
        public List<HostsCommunicator> HostsList { get; private set; }

        public HostsFactory()
        {
            HostsList = new List<HostsCommunicator>();
        }

        public void LoadHosts()
        {
            var hosts = new List<HostsCommunicator>();
            // A host whose communicator cannot be built, or that throws while being built, is
            // logged and skipped, so one bad record does not stop the others from loading.
            foreach (var host in HostsDBHelper.GetAllHosts().Where(h => h.IsEnabled))
            {
                try
                {
                    var communicator = CreateCommunicator(host);
                    if (communicator != null)
                    {
                        hosts.Add(communicator);
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogException(ex);
                }
            }

            // Assigned only after the loop, so GetHost never sees a half-filled list.
            HostsList = hosts;
        }

        /// <summary>The communicator of a host id (null when there is no such host).</summary>
        public HostsCommunicatorWithVariables GetHost(int hostId)
        {
            // The cast also yields null for a communicator that is not a
            // HostsCommunicatorWithVariables.
            return HostsList.FirstOrDefault(h => h.HostID == hostId) as HostsCommunicatorWithVariables;
        }

        public void DisconnectAll()
        {
            foreach (var host in HostsList)
            {
                // Each disconnect is guarded on its own, so a failing host does not leave the rest
                // connected.
                try
                {
                    host.Disconnect();
                }
                catch (Exception ex)
                {
                    LogManager.LogException(ex);
                }
            }
        }

        private static HostsCommunicator CreateCommunicator(Host host)
        {
            // Missing type or format ids become 0 before the cast. A null from Create for the
            // resulting pair makes LoadHosts skip the host.
            var messageType = (MessageType)host.CommuncationMessageTypeId.GetValueOrDefault();
            var messageFormat = (MessageFormat)host.CommunicationMessageFormatId.GetValueOrDefault();
            var communicator = HostsCommunicator.Create(messageType, messageFormat);
            if (communicator == null)
            {
                return null;
            }

            communicator.HostID = (int)host.HostId;
            communicator.HostRefId = host.HostRefId;
            communicator.HostName = host.HostName;
            communicator.BankId = host.BankId;
            communicator.MessageType = messageType;
            communicator.MessageFormat = messageFormat;
            communicator.ServerIP = host.ServerIP;
            communicator.ServerPort = host.ServerPort;
            communicator.IsSSLEnabled = host.IsSSLEnabled;
            communicator.IsMiGSEnabled = host.IsMiGSEnabled;
            communicator.ManualCheckStatus = host.ManualCheckStatus;
            communicator.MomoPaySMSVersion = host.MomoPaySMSVersion;
            communicator.MoMoPayTargetEnvironment = host.MoMoPayTargetEnvironment;
            communicator.CorrelationId = host.CorrelationId;
            communicator.APIUserId = host.APIUserId;
            communicator.APIUserPassword = host.APIUserPassword;
            communicator.ClientId = host.ClientId;
            communicator.ClientSecret = host.ClientSecret;
            communicator.CountryCode = host.CountryCode;
            communicator.SubscriptionKey = host.SubscriptionKey;
            // Optional sizes and timeouts left null in the record keep the defaults the new
            // communicator already carries; for example, a null ReadTimeout leaves
            // communicator.ReadTimeout unchanged.
            communicator.MessageLengthHeaderSize = host.MessageLengthHeaderSize ?? communicator.MessageLengthHeaderSize;
            communicator.ConnectionTimeout = host.ConnectionTimeout ?? communicator.ConnectionTimeout;
            communicator.ReadTimeout = host.ReadTimeout ?? communicator.ReadTimeout;
            communicator.WriteTimeout = host.WriteTimeout ?? communicator.WriteTimeout;
            return communicator;
        }
    }
}
