// Stand-in for ASP.NET SignalR's GlobalHost: the hub contexts through which server code calls the clients of a hub.
// Without a transport no client connects, so a call to a group is dropped, as SignalR drops a message to an empty group.
using System.Collections.Generic;
using System.Dynamic;

namespace Microsoft.AspNet.SignalR
{
    public static class GlobalHost
    {
        public static IConnectionManager ConnectionManager { get; } = new ConnectionManager();
    }

    public interface IConnectionManager
    {
        IHubContext GetHubContext<T>() where T : Hub;
    }

    public interface IHubContext
    {
        IHubConnectionContext<dynamic> Clients { get; }
    }

    public interface IHubConnectionContext<T>
    {
        T Group(string groupName, params string[] excludeConnectionIds);
    }

    internal class ConnectionManager : IConnectionManager
    {
        public IHubContext GetHubContext<T>() where T : Hub
        {
            return new HubContext(HubNames.Of(typeof(T)));
        }
    }

    internal class HubContext : IHubContext
    {
        private readonly string hubName;

        public HubContext(string hubName)
        {
            this.hubName = hubName;
        }

        public IHubConnectionContext<dynamic> Clients
        {
            get { return new HubClients(hubName); }
        }
    }

    internal class HubClients : IHubConnectionContext<object>
    {
        private readonly string hubName;

        public HubClients(string hubName)
        {
            this.hubName = hubName;
        }

        public object Group(string groupName, params string[] excludeConnectionIds)
        {
            var members = GroupManager.Members(hubName, groupName);
            foreach (var excluded in excludeConnectionIds ?? new string[0])
                members.Remove(excluded);
            return new ClientProxy(members);
        }
    }

    /// <summary>A call of a client method on the connections of a group; with no transport there is none to reach.</summary>
    internal class ClientProxy : DynamicObject
    {
        private readonly IList<string> connectionIds;

        public ClientProxy(IList<string> connectionIds)
        {
            this.connectionIds = connectionIds;
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            result = System.Threading.Tasks.Task.FromResult(connectionIds.Count);
            return true;
        }
    }
}
