/*
 * Adds nothing to SearchTerminal and is a separate type with the same properties.
 */
namespace Common.DbPropertyLayer
{
    public class SearchTerminalGrid : SearchTerminal
    {
    }
}
