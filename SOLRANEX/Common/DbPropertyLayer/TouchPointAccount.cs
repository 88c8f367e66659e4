/*
 * Maps a sub-merchant's id and name under a long Id.
 */
namespace Common.DbPropertyLayer
{
    public class TouchPointAccount
    {
        public virtual long Id { get; set; }
        public virtual string SubMerchantId { get; set; }
        public virtual string SubMerchantName { get; set; }
    }
}
