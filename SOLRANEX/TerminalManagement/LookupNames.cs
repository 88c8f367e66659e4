using System.Collections.Generic;
using System.Linq;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    /// <summary>The names of a lookup list by their values, for the inventory's CSV exports (a bank's name by its id...).</summary>
    internal class LookupNames
    {
        private readonly Dictionary<string, string> names;

        public LookupNames(LookupEntities entity)
        {
            // A value that repeats in the lookup keeps its first display name, so ToDictionary
            // never meets a duplicate key.
            names = LookupDBHelper.GetLookup(entity, 0, null, 0, 0, 0, 0, null)
                .GroupBy(l => l.Value).ToDictionary(g => g.Key, g => g.First().DisplayName);
        }

        public string this[object value]
        {
            get
            {
                string name;
                // Values are matched by ToString, so 5 and "5" find the same name. Null and
                // unknown values give an empty string.
                return value != null && names.TryGetValue(value.ToString(), out name) ? name : string.Empty;
            }
        }
    }
}
