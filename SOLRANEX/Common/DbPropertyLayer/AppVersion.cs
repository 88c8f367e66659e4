/*
 * A version record keyed by an int id, holding a theme name.
 */
namespace Common.DbPropertyLayer
{
    public class AppVersion
    {
        public virtual int Id { get; set; }

        public virtual string ThemeName { get; set; }
    }
}
