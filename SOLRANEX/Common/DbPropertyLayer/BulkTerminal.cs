namespace Common.DbPropertyLayer
{
    /// <summary>
    /// One row of a bulk terminal file as it is stored (BulkTerminalDetails.TerminalObj: the row's columns by name).
    /// </summary>
    public class BulkTerminal
    {
        /// <summary>
        /// All columns are strings, so values keep their text form, leading zeros included.
        /// </summary>
        public virtual string TerminalName { get; set; }

        public virtual string CYDARELMerchantID { get; set; }

        public virtual string MerchantAcquiringID { get; set; }

        public virtual string TerminalAcquiringID { get; set; }
    }
}
