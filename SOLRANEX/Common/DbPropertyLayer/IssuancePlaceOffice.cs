/*
 * Names one issuance place office and the governorate id it belongs to.
 */
namespace Common.DbPropertyLayer
{
    public class IssuancePlaceOffice
    {
        public virtual int Id { get; set; }

        public virtual string Name { get; set; }

        public virtual int GovernorateId { get; set; }
    }
}
