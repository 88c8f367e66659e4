namespace Common.Message.TerminalMessages
{
    public class ConfTabModel
    {
    }
}
