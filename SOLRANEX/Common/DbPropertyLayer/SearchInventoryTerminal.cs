/*
 * Extends InventoryTerminal with a total count and one count for each terminal state.
 */
namespace Common.DbPropertyLayer
{
    public class SearchInventoryTerminal : InventoryTerminal
    {
        public virtual int TotalCount { get; set; }
        /// <summary>
        /// The four state counts are separate fields, and nothing here makes them add up to
        /// TotalCount.
        /// </summary>
        public virtual int TotalActive { get; set; }
        public virtual int TotalInMaintainence { get; set; }
        public virtual int TotalStock { get; set; }
        public virtual int TotalTerminatedLost { get; set; }
    }
}
