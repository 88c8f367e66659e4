using System;

namespace Common.DbPropertyLayer
{
    /// <summary>
    /// Details the NPS host needs to refund or void a transaction later: the encrypted card number, capture date and receipt token.
    /// </summary>
    public class NPSTransactionDetails
    {
        public virtual long Id { get; set; }

        public virtual long TransactionId { get; set; }

        public virtual string EncryptedCardNo { get; set; }

        /// <summary>
        /// Kept as a string, not a DateTime, so it is not parsed here.
        /// </summary>
        public virtual string CaptureDate { get; set; }

        public virtual string ExternalReceiptToken { get; set; }

        public virtual string Token3D { get; set; }
    }
}
