using System;
using System.Collections.Generic;
using Common.Constants;
using Common.Message.IntegrationMessages;
using Framework.Manager;

namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// The middleware's link to one outside host (bank ISO host, wallet or gateway REST API), filled
    /// from the host record: where it is (ServerIP, ServerPort), how it is spoken to (MessageType,
    /// MessageFormat) and the host's API credentials.
    /// </summary>
    public abstract class HostsCommunicator
    {
        /// <summary>
        /// Every exception passed to LogException is kept here for the communicator's lifetime;
        /// this class never clears the list.
        /// </summary>
        public List<Exception> ListExceptionLogs = new List<Exception>();

        #region Host record

        public int HostID { get; set; }

        /// <summary>
        /// Alias of HostID; setting either one changes both.
        /// </summary>
        public int ID
        {
            get { return HostID; }
            set { HostID = value; }
        }

        public int HostRefId { get; set; }

        public string HostName { get; set; }

        public long? BankId { get; set; }

        public MessageFormat MessageFormat { get; set; }

        public MessageType MessageType { get; set; }

        /// <summary>
        /// Host name or address; for HTTP hosts it may carry the scheme and a base path.
        /// </summary>
        public string ServerIP { get; set; }

        public int ServerPort { get; set; }

        public bool IsSSLEnabled { get; set; }

        public bool IsMiGSEnabled { get; set; }

        public bool ManualCheckStatus { get; set; }

        /// <summary>
        /// Size of the length prefix of each ISO frame on the TCP link: 2 (binary, big-endian, the
        /// default), 4 (decimal digits) or 0 (none).
        /// </summary>
        public int MessageLengthHeaderSize { get; set; } = 2;

        /// <summary>
        /// Values are in milliseconds: 30 s to open a TCP link. ReadTimeout (60 s) also bounds a
        /// whole HTTP call.
        /// </summary>
        public int ConnectionTimeout { get; set; } = 30000;

        public int ReadTimeout { get; set; } = 60000;

        public int WriteTimeout { get; set; } = 30000;

        public string APIUserId { get; set; }

        public string APIUserPassword { get; set; }

        public string ClientId { get; set; }

        public string ClientSecret { get; set; }

        public string CountryCode { get; set; }

        public string CorrelationId { get; set; }

        /// <summary>
        /// MoMo target environment (X-Target-Environment); the sender of notifications.
        /// </summary>
        public string MoMoPayTargetEnvironment { get; set; }

        /// <summary>
        /// MoMo subscription key (Ocp-Apim-Subscription-Key).
        /// </summary>
        public string SubscriptionKey { get; set; }

        public int MomoPaySMSVersion { get; set; }

        #endregion

        public abstract bool Connect();

        public abstract bool Disconnect();

        public abstract ExternalResponseBase SendMessage(ExternalRequestBase Message);

        public abstract ExternalCYDARELResponseBase SendMessage(ExternalCYDARELRequestBase Message);

        public abstract ExternalResponseBase SendMessage(ExternalRequestBase Message, AdditionalConfigurations additionalConfigurations);

        /// <summary>
        /// Sends on the link opened by Connect, without opening or closing it.
        /// </summary>
        public abstract ExternalResponseBase SendMessageOnConnected(ExternalRequestBase Message);

        /// <summary>
        /// Base address of an HTTP host: scheme (https when IsSSLEnabled), ServerIP and ServerPort.
        /// </summary>
        protected string BaseUrl
        {
            get
            {
                string url = (ServerIP ?? string.Empty).Trim().TrimEnd('/');
                if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    url = (IsSSLEnabled ? "https://" : "http://") + url;
                if (ServerPort > 0)
                {
                    // With a port set, a port in ServerIP is replaced by ServerPort and any query
                    // string is dropped. An empty ServerIP leaves only the scheme here, and Uri
                    // rejects that with an exception.
                    var uri = new Uri(url);
                    url = uri.Scheme + "://" + uri.Host + ":" + ServerPort + uri.AbsolutePath.TrimEnd('/');
                }
                return url;
            }
        }

        public virtual void LogException(Exception ex)
        {
            ListExceptionLogs.Add(ex);
            LogManager.LogException(ex);
        }

        /// <summary>
        /// The communicator for a host of the given message type and format.
        /// </summary>
        public static HostsCommunicatorWithVariables Create(MessageType messageType, MessageFormat messageFormat)
        {
            // The message format is checked first, so a format with its own communicator gets it
            // whatever the message type. Only the remaining formats fall back on the type.
            switch (messageFormat)
            {
                case MessageFormat.MOMOPayNotification:
                    return new MOMOPayNotificationCommunicator();
                case MessageFormat.BankNotificationJSON:
                    return new BankNotificationCommunicator();
                case MessageFormat.MOMOPay:
                case MessageFormat.MOMPayREST:
                case MessageFormat.MomoPayTransfer:
                case MessageFormat.DiscountTransfer:
                case MessageFormat.MerchantPresented:
                case MessageFormat.MerchantPresentedPush:
                    return new MOMOPayCommunicator();
                case MessageFormat.MPGS:
                case MessageFormat.MiGS:
                case MessageFormat.ApplePay:
                    return new MPGSCommunicator();
                case MessageFormat.CyberSource:
                    return new CyberSourceCommunicator();
                case MessageFormat.EPG:
                    return new EPGCommunicator();
                case MessageFormat.RENMETECTouchPoints:
                    return new RENMETECTouchPointsCommunicator();
                case MessageFormat.Samsung:
                    return new SamsungCommunicator();
            }

            switch (messageType)
            {
                case MessageType.Http:
                case MessageType.WebRequest:
                case MessageType.SOAP:
                    return new HttpHostsCommunicator();
                default:
                    // Every message type other than Http, WebRequest and SOAP, including any added
                    // later, is treated as an ISO host.
                    return new IsoHostsCommunicator();
            }
        }
    }
}
