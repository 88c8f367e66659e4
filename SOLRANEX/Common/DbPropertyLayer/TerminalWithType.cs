/*
 * Pairs a terminal's node id, terminal id and name with its type id and type name.
 */
namespace Common.DbPropertyLayer
{
    public class TerminalWithType
    {
        public virtual int NodeId { get; set; }
        public virtual decimal TerminalId { get; set; }
        public virtual string Name { get; set; }
        /// <summary>
        /// TerminalTypeId may be null, and then TypeName can be empty too.
        /// </summary>
        public virtual int? TerminalTypeId { get; set; }
        public virtual string TypeName { get; set; }
    }
}
