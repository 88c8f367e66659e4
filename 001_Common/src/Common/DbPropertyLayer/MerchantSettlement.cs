namespace Common.DbPropertyLayer
{
    /// <summary>
    /// The settlement data of a merchant.
    /// </summary>
    public class MerchantSettlement
    {
        public virtual long Id { get; set; }

        public virtual long? MerchantRefId { get; set; }

        public virtual string SettCurrency { get; set; }
    }
}
