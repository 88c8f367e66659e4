// Stand-in for ASP.NET SignalR's Hub: a hub's calling connection (Context) and its group memberships (Groups).
namespace Microsoft.AspNet.SignalR
{
    public abstract class Hub
    {
        protected Hub()
        {
            Groups = new GroupManager(HubNames.Of(GetType()));
        }

        /// <summary>The connection that called the hub method.</summary>
        public HubCallerContext Context { get; set; }

        public IGroupManager Groups { get; set; }
    }

    public class HubCallerContext
    {
        public HubCallerContext(string connectionId)
        {
            ConnectionId = connectionId;
        }

        public string ConnectionId { get; private set; }
    }

    internal static class HubNames
    {
        public static string Of(System.Type hubType)
        {
            return hubType.Name;
        }
    }
}
