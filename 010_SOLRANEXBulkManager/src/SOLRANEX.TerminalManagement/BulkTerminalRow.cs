using System.Collections.Generic;
using System.Linq;
using Common.DbPropertyLayer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SOLRANEX.TerminalManagement
{
    /// <summary>
    /// The rows of a bulk terminal file: the portal sends them as JSON, one object per row keyed by column name
    /// (or, as the portal's DataContractJsonSerializer writes a dictionary, a list of Key/Value pairs per row).
    /// </summary>
    internal static class BulkTerminalRow
    {
        public static List<JObject> Parse(string terminalsJson)
        {
            var rows = new List<JObject>();
            var array = JArray.Parse(terminalsJson);
            foreach (var row in array)
            {
                var pairs = row as JArray;
                if (pairs != null)
                {
                    var obj = new JObject();
                    foreach (var pair in pairs.OfType<JObject>())
                    {
                        var key = (string)pair["Key"];
                        if (!string.IsNullOrWhiteSpace(key))
                        {
                            obj[key.Trim()] = pair["Value"];
                        }
                    }
                    rows.Add(obj);
                }
                else if (row is JObject)
                {
                    rows.Add((JObject)row);
                }
            }
            return rows;
        }

        /// <summary>The terminal a stored row describes; empty cells are left at their defaults.</summary>
        public static Terminal ToTerminal(string terminalObj)
        {
            var row = JObject.Parse(terminalObj);
            foreach (var property in row.Properties().ToList())
            {
                if (property.Value.Type == JTokenType.String && string.IsNullOrWhiteSpace((string)property.Value))
                {
                    property.Remove();
                }
            }
            return row.ToObject<Terminal>(JsonSerializer.Create(new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
        }
    }
}
