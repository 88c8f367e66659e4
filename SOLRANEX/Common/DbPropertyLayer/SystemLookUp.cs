/*
 * A generic name-to-value lookup row keyed by an integer id.
 */
namespace Common.DbPropertyLayer
{
    public class SystemLookUp
    {
        public virtual int Id { get; set; }
        public virtual string Name { get; set; }
        public virtual string Value { get; set; }
    }
}
