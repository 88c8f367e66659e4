namespace Common.DbPropertyLayer
{
    /// <summary>
    /// Working data of a merchant: whether it is locked while a change to it waits for approval.
    /// </summary>
    public class MerchantData
    {
        public virtual long Id { get; set; }

        public virtual long MerchantRefId { get; set; }

        /// <summary>
        /// False on a new object.
        /// </summary>
        public virtual bool IsLocked { get; set; }
    }
}
