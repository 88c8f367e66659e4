namespace Common.DbPropertyLayer
{
    /// <summary>A host as the host page lists it: with its bank's name and the number of hosts found.</summary>
    public class SearchHost : Host
    {
        /// <summary>
        /// The bank's name comes with the row, so listing hosts needs no separate bank lookup.
        /// </summary>
        public virtual string BankName { get; set; }
        public virtual int TotalCount { get; set; }
    }
}
