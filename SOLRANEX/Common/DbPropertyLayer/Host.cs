/*
 * All members are virtual auto-properties, so a derived type or proxy can override them; nullable
 * ints mark settings a row may lack, while plain ints and bools read 0 or false when unset.
 */
namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A host (bank switch, card scheme, wallet or gateway) the Cube routes transactions to: how to reach it (address, port, SSL) and the message type and format it speaks.
    /// </summary>
    public class Host
    {
        /// <summary>
        /// Nullable, beside the non-nullable HostRefId.
        /// </summary>
        public virtual int? HostId { get; set; }

        public virtual int HostRefId { get; set; }

        public virtual string HostName { get; set; }

        public virtual long? BankId { get; set; }

        /// <summary>
        /// The message format is given both by this id and by CommunicationMessageFormatName.
        /// </summary>
        public virtual int? CommunicationMessageFormatId { get; set; }

        public virtual string CommunicationMessageFormatName { get; set; }

        public virtual int? CommuncationMessageTypeId { get; set; }

        public virtual string ServerIP { get; set; }

        public virtual int ServerPort { get; set; }

        public virtual bool IsSSLEnabled { get; set; }

        /// <summary>
        /// The certificate can be held as raw bytes here or named by SslCertFile.
        /// </summary>
        public virtual byte[] SslCertContent { get; set; }

        public virtual string SslCertFile { get; set; }

        public virtual bool IsMaster { get; set; }

        public virtual bool IsEnabled { get; set; }

        public virtual bool IsMiGSEnabled { get; set; }

        public virtual bool ManualCheckStatus { get; set; }

        public virtual int MomoPaySMSVersion { get; set; }

        public virtual string MoMoPayTargetEnvironment { get; set; }

        public virtual string CorrelationId { get; set; }

        /// <summary>
        /// This and the three timeouts are nullable ints, so a host without them stored keeps null
        /// rather than 0.
        /// </summary>
        public virtual int? MessageLengthHeaderSize { get; set; }

        public virtual int? ConnectionTimeout { get; set; }

        public virtual int? ReadTimeout { get; set; }

        public virtual int? WriteTimeout { get; set; }

        public virtual string APIUserId { get; set; }

        public virtual string APIUserPassword { get; set; }

        public virtual string ClientId { get; set; }

        public virtual string ClientSecret { get; set; }

        public virtual string CountryCode { get; set; }

        public virtual string SubscriptionKey { get; set; }
    }
}
