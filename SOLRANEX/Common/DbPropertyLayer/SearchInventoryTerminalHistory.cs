/*
 * Extends InventoryTerminalHistory with a status text, a user name and a total count.
 */
namespace Common.DbPropertyLayer
{
    public class SearchInventoryTerminalHistory : InventoryTerminalHistory
    {
        public virtual string Status { get; set; }
        public virtual string UserName { get; set; }
        public virtual int TotalCount { get; set; }
    }
}
