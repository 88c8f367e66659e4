/*
 * A user-to-role join row whose equality and hash come only from the user id and role id pair.
 */
namespace Common.DbPropertyLayer
{
    public class WebpagesUsersInRole
    {
        public virtual int UserId { get; set; }
        public virtual int RoleId { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            WebpagesUsersInRole p = obj as WebpagesUsersInRole;
            if (p == null)
                return false;
            if (this.UserId == p.UserId && this.RoleId == p.RoleId)
                return true;
            else
                return false;
        }

        public override int GetHashCode()
        {
            // Each step multiplies by 397 and XORs in the next id. For user 1 and role 2 with type
            // hash t, the result is (((t*397)^1)*397)^2.
            int hash = GetType().GetHashCode();
            hash = (hash * 397) ^ UserId.GetHashCode();
            hash = (hash * 397) ^ RoleId.GetHashCode();
            return hash;
        }
    }
}
