/*
 * Holds only a terminal's node id and terminal id.
 */
namespace Common.DbPropertyLayer
{
    public class TerminalActvity
    {
        public virtual int NodeId { get; set; }
        public virtual decimal TerminalId { get; set; }
    }
}
