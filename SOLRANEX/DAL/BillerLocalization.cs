/*
 * A localized text row that gives a Key's Value in one Language, optionally scoped to a tenant.
 */
namespace DAL
{
    public class BillerLocalization
    {
        public int Id { get; set; }
        public int? TenantId { get; set; }
        public string Key { get; set; }
        public string Language { get; set; }
        public string Value { get; set; }
    }
}
