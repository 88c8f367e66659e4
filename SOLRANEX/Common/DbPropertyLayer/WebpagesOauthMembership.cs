/*
 * Identifies an external login by provider and provider user id. Equality and hashing use only
 * that pair and ignore UserId.
 */
namespace Common.DbPropertyLayer
{
    public class WebpagesOauthMembership
    {
        public virtual string Provider { get; set; }
        public virtual string ProviderUserId { get; set; }
        public virtual int UserId { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            WebpagesOauthMembership p = obj as WebpagesOauthMembership;
            if (p == null)
                return false;
            // String == compares ordinally and case-sensitively, and it treats two nulls as equal.
            if (this.Provider == p.Provider && this.ProviderUserId == p.ProviderUserId)
                return true;
            else
                return false;
        }

        public override int GetHashCode()
        {
            int hash = GetType().GetHashCode();
            // Calling GetHashCode on a null Provider or ProviderUserId throws
            // NullReferenceException.
            hash = (hash * 397) ^ Provider.GetHashCode();
            hash = (hash * 397) ^ ProviderUserId.GetHashCode();
            return hash;
        }
    }
}
