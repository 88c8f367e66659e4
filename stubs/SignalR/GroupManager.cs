// Stand-in for ASP.NET SignalR's group manager: keeps which connections belong to which group of a hub.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AspNet.SignalR
{
    public interface IGroupManager
    {
        Task Add(string connectionId, string groupName);

        Task Remove(string connectionId, string groupName);
    }

    internal class GroupManager : IGroupManager
    {
        private static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, byte>> groups =
            new ConcurrentDictionary<string, ConcurrentDictionary<string, byte>>();

        private readonly string hubName;

        public GroupManager(string hubName)
        {
            this.hubName = hubName;
        }

        public Task Add(string connectionId, string groupName)
        {
            // Membership lives in one static table shared by all instances, and the task comes
            // back already complete, unlike SignalR, which sends the change through its message
            // bus.
            groups.GetOrAdd(Key(hubName, groupName), _ => new ConcurrentDictionary<string, byte>())[connectionId] = 0;
            return Task.FromResult(0);
        }

        public Task Remove(string connectionId, string groupName)
        {
            ConcurrentDictionary<string, byte> members;
            if (groups.TryGetValue(Key(hubName, groupName), out members))
                members.TryRemove(connectionId, out _);
            return Task.FromResult(0);
        }

        internal static IList<string> Members(string hubName, string groupName)
        {
            ConcurrentDictionary<string, byte> members;
            return groups.TryGetValue(Key(hubName, groupName), out members) ? members.Keys.ToList() : new List<string>();
        }

        private static string Key(string hubName, string groupName)
        {
            return hubName + "\n" + groupName;
        }
    }
}
