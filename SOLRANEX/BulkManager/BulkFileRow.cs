using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SOLRANEX.BulkManager
{
    /// <summary>
    /// The rows of a bulk file: the portal sends them as JSON, one object per row keyed by column name (or, as the portal's
    /// DataContractJsonSerializer writes a dictionary, a list of Key/Value pairs per row); a file's text is read as CSV.
    /// </summary>
    public static class BulkFileRow
    {
        public static List<JObject> Parse(string rowsJson)
        {
            var rows = new List<JObject>();
            // An array row is the Key/Value form. Keys are trimmed, blank keys are dropped, and a
            // repeated key keeps its last value. Rows that are neither arrays nor objects are
            // skipped.
            foreach (var row in JArray.Parse(rowsJson))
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

        /// <summary>The rows of a CSV text whose first line names the columns; blank lines are no rows.</summary>
        public static List<JObject> FromCsv(string text)
        {
            // Removing CR lets CRLF text split like LF text. The BOM is trimmed only at the start
            // so it cannot prefix the first column name. Whitespace-only lines are dropped before
            // the header is taken.
            var lines = (text ?? string.Empty).Replace("\r", string.Empty).TrimStart('\uFEFF').Split('\n').Where(l => l.Trim().Length > 0).ToList();
            var rows = new List<JObject>();
            if (lines.Count == 0)
            {
                return rows;
            }
            var columns = SplitLine(lines[0]).Select(c => c.Trim()).ToList();
            foreach (var line in lines.Skip(1))
            {
                var cells = SplitLine(line);
                var row = new JObject();
                for (var c = 0; c < columns.Count; c++)
                {
                    // A short line gets empty strings for its missing columns, and cells beyond
                    // the header are dropped.
                    row[columns[c]] = c < cells.Count ? cells[c].Trim() : string.Empty;
                }
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>The cell of the column, trimmed; null when the row has no such column or the cell is empty.</summary>
        public static string Cell(JObject row, string column)
        {
            var value = (string)row[column];
            return string.IsNullOrWhiteSpace(value) ? null : value.Trim();
        }

        /// <summary>The object a row describes (its columns named as the object's properties); empty cells are left at their defaults.</summary>
        public static T ToObject<T>(JObject row)
        {
            // Work on a clone so the caller's row keeps its empty cells.
            var copy = (JObject)row.DeepClone();
            foreach (var property in copy.Properties().ToList())
            {
                if (property.Value.Type == JTokenType.Null || property.Value.Type == JTokenType.String && string.IsNullOrWhiteSpace((string)property.Value))
                {
                    property.Remove();
                }
            }
            return copy.ToObject<T>(JsonSerializer.Create(new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
        }

        /// <summary>The cells of one CSV line: comma-separated, a cell in double quotes may hold commas and "" for a quote.</summary>
        private static List<string> SplitLine(string line)
        {
            var cells = new List<string>();
            var cell = new StringBuilder();
            var quoted = false;
            for (var i = 0; i < line.Length; i++)
            {
                var ch = line[i];
                // Quote characters are never kept as such. For example, "a,b","""" gives the cells
                // a,b and a single ".
                if (quoted && ch == '"' && i + 1 < line.Length && line[i + 1] == '"') { cell.Append('"'); i++; }
                else if (ch == '"') quoted = !quoted;
                else if (ch == ',' && !quoted) { cells.Add(cell.ToString()); cell.Clear(); }
                else cell.Append(ch);
            }
            // The last cell is added after the loop, so a trailing comma gives an empty final
            // cell. An unclosed quote runs to the end of the line, since lines were already split
            // on newlines.
            cells.Add(cell.ToString());
            return cells;
        }
    }
}
