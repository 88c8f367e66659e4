/*
 * Maps an action code to its description and whether it means approved.
 */
namespace Common.DbPropertyLayer
{
    public class ActionCodeMada
    {
        public virtual string ActionCode { get; set; }

        public virtual string Description { get; set; }

        public virtual bool IsApproved { get; set; }
    }
}
