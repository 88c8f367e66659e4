/*
 * Another lookup row pairing an id with a name.
 */
namespace Common.DbPropertyLayer
{
    public class SupportTiecktSeverityType
    {

        public virtual int Id { get; set; }
        public virtual string Name { get; set; }

    }
}
