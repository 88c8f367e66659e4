using System;

namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A pay-page card payment waiting for its card holder's 3-D Secure authentication (TxnGuid: its token on the pay
    /// page): where the holder authenticates (PaymentServerURL, Command: the ACS and its PaReq), where the ACS returns
    /// (ResponseURL), the gateway's ids of the authentication, and the payment request (RC4-encrypted) to complete once
    /// the holder has authenticated. TxnStatus 0 while it waits, 1 once completed.
    /// </summary>
    public class ThreeDSTransaction
    {
        public virtual long TxnId { get; set; }
        /// <summary>
        /// Set TxnStatus to 1 only after the payment completes, so a row still at 0 is one still
        /// waiting.
        /// </summary>
        public virtual Guid TxnGuid { get; set; }
        public virtual int MerchantRefId { get; set; }
        public virtual decimal TerminalId { get; set; }
        public virtual string GatewayType { get; set; }
        public virtual string ThreeDSId { get; set; }
        public virtual string ThreeDSXID { get; set; }
        public virtual string ThreeDSEnrolled { get; set; }
        public virtual string PaymentServerURL { get; set; }
        public virtual string Command { get; set; }
        public virtual string ResponseURL { get; set; }
        public virtual int TxnStatus { get; set; }
        /// <summary>
        /// RC4 is symmetric, so the same key that encrypted PaymentRequest decrypts it before the
        /// payment is completed. UpdateDate may be null.
        /// </summary>
        public virtual string PaymentRequest { get; set; }
        public virtual DateTime CreateDate { get; set; }
        public virtual DateTime? UpdateDate { get; set; }
    }
}
