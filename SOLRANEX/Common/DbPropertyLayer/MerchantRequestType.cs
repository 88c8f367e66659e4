/*
 * Names one kind of merchant request by id.
 */
namespace Common.DbPropertyLayer
{
    public class MerchantRequestType
    {
        public virtual int Id { get; set; }

        public virtual string RequestName { get; set; }
    }
}
