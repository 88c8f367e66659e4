/*
 * A file category with an int Id and a name.
 */
namespace Common.DbPropertyLayer
{
    public class FileCategory
    {
        public virtual int Id { get; set; }

        public virtual string Name { get; set; }
    }
}
