/*
 * Joins a service to a field and adds the external field name, an optional order and whether the
 * field may be left out.
 */
namespace DAL
{
    public class ServiceField
    {
        public long Id { get; set; }
        public long ServiceId { get; set; }
        public long FieldId { get; set; }
        public string ExternalServiceField { get; set; }
        public int? OrderId { get; set; }
        public bool IsOptional { get; set; }

        public virtual Service Service { get; set; }
        public virtual Field Field { get; set; }
    }
}
