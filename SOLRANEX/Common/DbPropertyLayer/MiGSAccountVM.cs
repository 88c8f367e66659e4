namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A merchant's MiGS account with the bank host it belongs to.
    /// </summary>
    public class MiGSAccountVM : MiGSAccount
    {
        /// <summary>
        /// Nullable, while the base BankHostId is not.
        /// </summary>
        public virtual long? BankId { get; set; }

        public virtual long? HostRefId { get; set; }

        public virtual string HostName { get; set; }
    }
}
