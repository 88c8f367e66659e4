/*
 * Maps a state as a long id and a name.
 */
namespace Common.DbPropertyLayer
{
    public class State
    {
        public virtual long Id { get; set; }
        public virtual string Name { get; set; }
    }
}
