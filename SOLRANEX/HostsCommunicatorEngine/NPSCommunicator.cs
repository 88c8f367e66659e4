using Common.Constants;
using Framework.Core;
using Framework.Manager;
using System;
using System.Globalization;
using System.Linq;
using Common.Exceptions;
using Common.Message.CubeMessages;
using SOLRANEX.Adapters;

namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// State of the link to the NPS (national payment switch) host: whether it is connected and signed on, whether the
    /// switch is logged off by configuration, and the cut-over date of its business day.
    /// </summary>
    public sealed class NPSCommunicator
    {
        /// <summary>
        /// Created eagerly by the static initializer, which the CLR runs once, so Instance is never
        /// null.
        /// </summary>
        private static readonly NPSCommunicator instance = new NPSCommunicator();

        private NPSCommunicator()
        {
        }

        public static NPSCommunicator Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Both flags change only inside Login and Refresh; an exception in Login resets both to
        /// false.
        /// </summary>
        public bool Isconnected { get; private set; }

        public bool IsLoggedIn { get; private set; }

        /// <summary>The switch is logged off (configuration NPSIsLogoff): transactions are refused as issuer inoperative.</summary>
        public bool IsLogoff
        {
            get
            {
                bool isLogoff;
                // A missing or unparsable value counts as not logged off.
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
                // After trimming, anything that is not exactly eight digits in yyyyMMdd order
                // gives null instead of throwing.
                if (!string.IsNullOrWhiteSpace(value) && DateTime.TryParseExact(value.Trim(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    return date;
                }

                return null;
            }
        }

        /// <summary>Connects and signs on to the NPS host of the hosts just loaded.</summary>
        public void Refresh(HostsFactory hostsFactory)
        {
            // Never throws: a failed Login is logged and leaves IsLoggedIn false, even if it was
            // true before.
            bool loggedIn = false;
            try
            {
                loggedIn = Login(hostsFactory);
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex);
            }

            IsLoggedIn = loggedIn;
        }

        /// <summary>
        /// Signs on to the NPS host: a network management message (0800, function code 001) through the NPS adapter;
        /// logged in when the host answers 00. Throws when no NPS host is defined or it can't be reached.
        /// </summary>
        public bool Login(HostsFactory hostsFactory)
        {
            // Only the first host in NPS format is signed on to.
            HostsCommunicator host = hostsFactory.HostsList.FirstOrDefault(h => h.MessageFormat == MessageFormat.NPS);
            if (host == null)
            {
                Isconnected = IsLoggedIn = false;
                throw new SOLRANEXBusinessException("No NPS host is defined");
            }

            // The trace number is the local time as HHmmss, e.g. 14:05:09 gives "140509".
            var signOn = new ExecuteTransactionReq
            {
                MessageTypeID = "0800",
                FunctionCode = "001",
                SystemTraceNr = DateTime.Now.ToString("HHmmss", CultureInfo.InvariantCulture)
            };
            var adapter = MessagesAdapter.CreateAdapter(host.MessageType, host.MessageFormat);
            adapter.Host = host;
            var answer = new ExecuteTransactionRes();
            try
            {
                // Isconnected takes Connect's result; a failure in connecting, sending or parsing
                // resets both flags and rethrows wrapped.
                Isconnected = host.Connect();
                adapter.ConvertFromExternalResponse(host.SendMessage(adapter.ConvertToExternalRequest(signOn, host.MessageFormat)), answer);
            }
            catch (Exception ex)
            {
                Isconnected = IsLoggedIn = false;
                throw new SOLRANEXSystemException("The NPS host can't be reached", ex);
            }

            // Both the two-digit and three-digit approval forms count as signed on; any other code
            // leaves IsLoggedIn false while Isconnected stays as Connect set it.
            IsLoggedIn = answer.ActionCode == "00" || answer.ActionCode == "000";
            return IsLoggedIn;
        }
    }
}
