/*
 * Entity for an issuance place office, linked to its governorate through GovernorateId.
 */
namespace SOLRANEX.EntityDBHelper
{
    public class IssuancePlaceOffice
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int GovernorateId { get; set; }

        public virtual Governorate Governorate { get; set; }
    }
}
