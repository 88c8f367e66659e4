/*
 * Join row assigning one terminal template to one terminal node, with its own id.
 */
namespace Common.DbPropertyLayer
{
    public class TerminalAssignedTemplate
    {

        public virtual int Id { get; set; }
        public virtual int TerminalNodeId { get; set; }
        public virtual int TerminalTemplateId { get; set; }
    
    }
}
