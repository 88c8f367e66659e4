using System;

namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A host enabled for a bank.
    /// </summary>
    public class BankHost
    {
        /// <summary>
        /// Id is long? here, while BankId and HostRefId are int.
        /// </summary>
        public virtual long? Id { get; set; }

        public virtual int BankId { get; set; }

        public virtual int HostRefId { get; set; }

        public virtual DateTime? CreateDate { get; set; }
    }
}
