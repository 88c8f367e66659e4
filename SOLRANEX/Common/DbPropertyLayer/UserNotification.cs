using System;

namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A notification shown to a merchant or terminal user about a transaction (English and Arabic text).
    /// </summary>
    public class UserNotification
    {
        public virtual long Id { get; set; }

        public virtual DateTime Date { get; set; }

        /// <summary>
        /// TransId is the transaction the notification is about. Message holds the English text and
        /// MessageAr the Arabic.
        /// </summary>
        public virtual long TransId { get; set; }

        public virtual string To { get; set; }

        public virtual string ToName { get; set; }

        public virtual string From { get; set; }

        public virtual string FromName { get; set; }

        public virtual int MerchantRefId { get; set; }

        public virtual string Message { get; set; }

        public virtual string MessageAr { get; set; }
    }
}
