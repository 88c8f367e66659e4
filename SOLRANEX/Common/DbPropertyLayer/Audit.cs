/*
 * An audit session record (session, IP, user, data); AuditactionLog rows point to it through
 * AuditId.
 */
namespace Common.DbPropertyLayer
{
    public class Audit
    {
        public virtual int AuditId { get; set; }

        public virtual string SessionId { get; set; }

        public virtual string IpAddress { get; set; }

        public virtual string UserName { get; set; }

        public virtual string Data { get; set; }

        public virtual int? UserId { get; set; }
    }
}
