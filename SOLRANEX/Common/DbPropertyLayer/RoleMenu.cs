/*
 * Assigns a menu entry to a role, with an Order number.
 */
namespace Common.DbPropertyLayer
{
    public class RoleMenu
    {
        public virtual int Id { get; set; }
        public virtual int RoleId { get; set; }
        public virtual int MenuId { get; set; }
        public virtual int Order { get; set; }
    }
}
