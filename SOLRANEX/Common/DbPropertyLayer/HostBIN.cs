namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A card BIN a host serves.
    /// </summary>
    public class HostBIN
    {
        public virtual long Id { get; set; }

        public virtual int HostRefId { get; set; }

        /// <summary>
        /// BIN is a long here, an int in BankOnusBin and a string in InstallmentBin.
        /// </summary>
        public virtual long BIN { get; set; }
    }
}
