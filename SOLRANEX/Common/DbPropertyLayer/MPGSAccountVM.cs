namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A merchant's MPGS account with the bank host it belongs to.
    /// </summary>
    public class MPGSAccountVM : MPGSAccount
    {
        /// <summary>
        /// Nullable, while the base BankHostId is not.
        /// </summary>
        public virtual long? BankId { get; set; }

        public virtual long? HostRefId { get; set; }

        public virtual string HostName { get; set; }
    }
}
