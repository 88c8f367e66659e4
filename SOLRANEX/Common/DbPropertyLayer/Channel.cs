/*
 * A named channel with a long Id and no other data.
 */
namespace Common.DbPropertyLayer
{
    public class Channel
    {
        public virtual long Id { get; set; }

        public virtual string Name { get; set; }
    }
}
