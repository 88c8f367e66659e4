namespace Common.DbPropertyLayer
{
    public class SearchInventoryTerminal : InventoryTerminal
    {
        public virtual int TotalCount { get; set; }
    }
}
