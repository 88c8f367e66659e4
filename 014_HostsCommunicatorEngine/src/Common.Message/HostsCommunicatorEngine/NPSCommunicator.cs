using Common.Constants;
using Framework.Core;
using Framework.Manager;
using System;
using System.Globalization;
using System.Linq;

namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// State of the link to the NPS (national payment switch) host: whether it is connected and signed on, whether the
    /// switch is logged off by configuration, and the cut-over date of its business day.
    /// </summary>
    public sealed class NPSCommunicator
    {
        private static readonly NPSCommunicator instance = new NPSCommunicator();

        private NPSCommunicator()
        {
        }

        public static NPSCommunicator Instance
        {
            get { return instance; }
        }

        public bool Isconnected { get; private set; }

        public bool IsLoggedIn { get; private set; }

        /// <summary>The switch is logged off (configuration NPSIsLogoff): transactions are refused as issuer inoperative.</summary>
        public bool IsLogoff
        {
            get
            {
                bool isLogoff;
                return bool.TryParse(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.NPSIsLogoff), out isLogoff) && isLogoff;
            }
        }

        /// <summary>Date of the last cut-over of the switch (configuration CutoverNPSEnvVar, yyyyMMdd), if any.</summary>
        public DateTime? CutoverDate
        {
            get
            {
                DateTime date;
                var value = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.CutoverNPSEnvVar);
                if (!string.IsNullOrWhiteSpace(value) && DateTime.TryParseExact(value.Trim(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    return date;
                }

                return null;
            }
        }

        /// <summary>Connects (and so signs on) to the NPS host of the hosts just loaded.</summary>
        public void Refresh(HostsFactory hostsFactory)
        {
            HostsCommunicator host = hostsFactory.HostsList.FirstOrDefault(h => h.MessageFormat == MessageFormat.NPS);
            bool connected = false;
            if (host != null)
            {
                try
                {
                    connected = host.Connect();
                }
                catch (Exception ex)
                {
                    LogManager.LogException(ex);
                }
            }

            Isconnected = connected;
            IsLoggedIn = connected;
        }
    }
}
