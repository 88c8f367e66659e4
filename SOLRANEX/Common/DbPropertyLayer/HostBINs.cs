/*
 * An empty class: it declares no members and derives from nothing explicitly.
 */
namespace Common.DbPropertyLayer
{
    public class HostBINs
    {
    }
}
