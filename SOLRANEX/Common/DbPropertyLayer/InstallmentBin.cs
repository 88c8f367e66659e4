namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A card BIN of a bank that may pay by installments.
    /// </summary>
    public class InstallmentBin
    {
        public virtual long Id { get; set; }

        public virtual long BankId { get; set; }

        /// <summary>
        /// A string, so leading zeros are kept. Compare it as text.
        /// </summary>
        public virtual string Bin { get; set; }
    }
}
