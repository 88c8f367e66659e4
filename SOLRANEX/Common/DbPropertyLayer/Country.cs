/*
 * A country with an int Id, a name and an Iso code string.
 */
namespace Common.DbPropertyLayer
{
    public class Country
    {
        public virtual int Id { get; set; }

        public virtual string Name { get; set; }

        public virtual string Iso { get; set; }
    }
}
