/*
 * Extends Terminal with a total count carried on each row.
 */
namespace Common.DbPropertyLayer
{
    public class SearchTerminal : Terminal
    {
        public virtual int TotalCount { get; set; }
    }
}
