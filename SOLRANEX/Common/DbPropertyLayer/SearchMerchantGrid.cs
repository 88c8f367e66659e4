/*
 * Adds nothing to SearchMerchant and is a separate type with the same properties.
 */
namespace Common.DbPropertyLayer
{
    public class SearchMerchantGrid : SearchMerchant
    {
    }
}
