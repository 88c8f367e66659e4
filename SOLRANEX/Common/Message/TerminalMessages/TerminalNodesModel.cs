/*
 * A plain pair of serial number and configuration content, with no DataContract attributes.
 */
namespace Common.Message.TerminalMessages
{
    public class TerminalNodesModel
    {
        public string ConfigurationContent { get; set; }
        public string SerialNumber { get; set; }
    }
}
