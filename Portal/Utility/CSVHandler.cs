using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace Portal.Utility
{
    /// <summary>
    /// Reads the bulk-upload CSV files (first line the column names) into a table of strings, and checks that a file
    /// has the columns each bulk operation of the Cube reads from its rows.
    /// </summary>
    public static class CSVHandler
    {
        /// <summary>
        /// The rows of the file. columns: the header's names; hasEmptyRow: a row with no value at all; hasMissingValues:
        /// a row whose number of cells differs from the header's; hasInjection: a cell starting as a spreadsheet formula
        /// (=, +, -, @, tab, CR) — CSV injection. A blank last line is not a row.
        /// </summary>
        public static DataTable DataTableFromCSV(string path, out List<string> columns, out bool hasEmptyRow, out bool hasMissingValues, out bool hasInjection)
        {
            columns = new List<string>();
            hasEmptyRow = false;
            hasMissingValues = false;
            hasInjection = false;
            var table = new DataTable();

            var lines = File.ReadAllLines(path, Encoding.UTF8).ToList();
            while (lines.Count > 0 && string.IsNullOrWhiteSpace(lines[lines.Count - 1]))
                lines.RemoveAt(lines.Count - 1);
            if (lines.Count == 0)
                return table;

            foreach (var name in SplitLine(lines[0]))
            {
                var column = name.Trim().TrimStart('\uFEFF');
                if (column.Length == 0 || table.Columns.Contains(column))
                {
                    hasMissingValues = true;
                    continue;
                }
                columns.Add(column);
                table.Columns.Add(column, typeof(string));
            }

            for (var i = 1; i < lines.Count; i++)
            {
                var cells = SplitLine(lines[i]);
                if (cells.All(string.IsNullOrWhiteSpace))
                {
                    hasEmptyRow = true;
                    continue;
                }
                if (cells.Count != columns.Count)
                    hasMissingValues = true;
                if (cells.Any(IsInjection))
                    hasInjection = true;

                var row = table.NewRow();
                for (var c = 0; c < columns.Count && c < cells.Count; c++)
                    row[c] = cells[c].Trim();
                table.Rows.Add(row);
            }
            return table;
        }

        public static bool ValidateBulkMerchantCols(List<string> columns) => HasColumns(columns, "MerchantName", "TahweelMobile");

        public static bool ValidateBulkTerminalCols(List<string> columns) => HasColumns(columns, "TerminalName", "TerminalSerial", "CYDARELMerchantID", "MerchantAcquiringID", "TerminalAcquiringID");

        public static bool ValidateBulkDisputeCols(List<string> columns) => HasColumns(columns, "MerchantId", "Amount", "IsCredit", "Reason");

        public static bool ValidateBulkRefundCols(List<string> columns) => HasColumns(columns, "SystemReference", "TransactionAmount", "RefundReason");

        public static bool ValidateBulkR2PCols(List<string> columns) => HasColumns(columns, "ReceiverId", "TransactionAmount");

        private static bool HasColumns(List<string> columns, params string[] required)
        {
            return columns != null && required.All(r => columns.Any(c => string.Equals(c, r, StringComparison.OrdinalIgnoreCase)));
        }

        private static bool IsInjection(string cell)
        {
            var value = (cell ?? string.Empty).TrimStart(' ');
            if (value.Length == 0)
                return false;
            var first = value[0];
            if (first == '-' || first == '+')
                return !decimal.TryParse(value, out _);
            return first == '=' || first == '@' || first == '\t' || first == '\r';
        }

        /// <summary>The cells of one line: comma-separated, a cell in double quotes may hold commas and "" for a quote.</summary>
        private static List<string> SplitLine(string line)
        {
            var cells = new List<string>();
            var cell = new StringBuilder();
            var quoted = false;
            for (var i = 0; i < line.Length; i++)
            {
                var ch = line[i];
                if (quoted)
                {
                    if (ch == '"' && i + 1 < line.Length && line[i + 1] == '"') { cell.Append('"'); i++; }
                    else if (ch == '"') quoted = false;
                    else cell.Append(ch);
                }
                else if (ch == '"') quoted = true;
                else if (ch == ',') { cells.Add(cell.ToString()); cell.Clear(); }
                else cell.Append(ch);
            }
            cells.Add(cell.ToString());
            return cells;
        }
    }
}
