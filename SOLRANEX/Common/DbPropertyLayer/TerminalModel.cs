/*
 * A terminal model row naming the model, with optional template and type ids. The constructor does
 * nothing.
 */
namespace Common.DbPropertyLayer
{
    public class TerminalModel
    {
        public TerminalModel()
        {

        }

        public virtual int Id { get; set; }

        public virtual string ModelName { get; set; }

        public virtual int? TerminalTemplate_Id { get; set; }

        public virtual int? TerminalTypeId { get; set; }
    }
}
