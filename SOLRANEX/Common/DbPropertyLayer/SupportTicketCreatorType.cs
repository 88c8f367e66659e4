/*
 * A lookup row pairing an integer id with a name.
 */
namespace Common.DbPropertyLayer
{
    public class SupportTicketCreatorType
    {

        public virtual int Id { get; set; }
        public virtual string Name { get; set; }

    }
}
