/*
 * Declares a class with no members of its own.
 */
namespace Common.DbPropertyLayer
{
    public class SearchSettlement
    {
    }
}
