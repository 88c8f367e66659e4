namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A terminal's transactions over the dashboard's activity period: their count and amount.
    /// </summary>
    public class FetchDashboardActiveTerm
    {
        public virtual long TerminalNodeId { get; set; }

        /// <summary>
        /// TotalCount is a long and TotalAmount a decimal, both taken over the terminal's
        /// transactions.
        /// </summary>
        public virtual long TotalCount { get; set; }

        public virtual decimal TotalAmount { get; set; }
    }
}
