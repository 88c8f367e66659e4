/*
 * Holds a session's id and version, both as strings, and nothing more.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class Session
    {
        public string id { get; set; }
        public string version { get; set; }
    }
}
