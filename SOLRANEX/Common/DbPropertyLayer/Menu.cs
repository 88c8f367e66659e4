/*
 * Describes one menu entry by its controller, action, area, image URL and title, with a
 * soft-delete flag; the optional MenuId has the same type as Id.
 */
namespace Common.DbPropertyLayer
{
    public class Menu
    {
        public virtual long Id { get; set; }

        public virtual string Controller { get; set; }

        public virtual string Action { get; set; }

        public virtual string Area { get; set; }

        public virtual string ImageUrl { get; set; }

        public virtual string Title { get; set; }

        public virtual long? MenuId { get; set; }

        public virtual bool IsDeleted { get; set; }
    }
}
