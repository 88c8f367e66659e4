/*
 * An Apple Pay account row holding its internal merchant identifier.
 */
namespace Common.DbPropertyLayer
{
    public class ApplePayAccount
    {
        public virtual long Id { get; set; }

        public virtual string InternalMerchantIdentifier { get; set; }
    }
}
