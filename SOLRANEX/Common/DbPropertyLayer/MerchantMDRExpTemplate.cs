/*
 * Adds nothing to MDRTemplate; it is a separate type with the same properties.
 */
namespace Common.DbPropertyLayer
{
    public class MerchantMDRExpTemplate : MDRTemplate
    {
    }
}
