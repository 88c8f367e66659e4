/*
 * An enum with no named members; its default value is 0.
 */
namespace Common.DbPropertyLayer
{
    public enum PricingTypes
    {
    }
}
