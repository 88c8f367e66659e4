/*
 * Empty class that has no members and no serialization attributes.
 */
namespace Common.Message.SysPrefrencesMessages
{
    public class BankMode
    {
    }
}
