namespace Common.Constants
{
    /// <summary>
    /// Merchant status filter of the merchant search (Active, InActive, Deleted as the status list offers them).
    /// </summary>
    public enum MerchantStatusEnum
    {
        /// <summary>
        /// No member is 0, so an unset value matches no status.
        /// </summary>
        Active = 1,
        InActive = 2,
        Deleted = 3
    }
}
