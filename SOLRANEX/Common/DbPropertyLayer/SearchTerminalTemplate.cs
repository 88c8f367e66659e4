/*
 * Extends TerminalTemplate with a count of terminals and a separate total count.
 */
namespace Common.DbPropertyLayer
{
    public class SearchTerminalTemplate : TerminalTemplate
    {
        public virtual int TerminalsCount { get; set; }
        public virtual int TotalCount { get; set; }
    }
}
