using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.CommnuicationLogMessages;
using Framework.Manager;
using Newtonsoft.Json;

namespace SOLRANEX.LogManagement
{
    /// <summary>
    /// Reads back the records the Cube's log manager writes to the log files: under PathToSaveLogs, a folder per kind
    /// (ExceptionLog, CommunicationLog) and day (yyyyMMdd), whose files hold the records as JSON objects separated by
    /// commas. The database rows of the logs only locate them.
    /// </summary>
    internal static class LogFiles
    {
        /// <summary>The records of the days given, by their id.</summary>
        public static Dictionary<long, TRecord> Read<TRecord>(string kind, IEnumerable<DateTime> days, Func<TRecord, long> id)
        {
            var records = new Dictionary<long, TRecord>();
            var root = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.PathToSaveLogs);
            // With no log path configured every row is returned without its text.
            if (string.IsNullOrWhiteSpace(root))
            {
                return records;
            }
            // Days are compared by date only, so several times on one day read its folder once.
            foreach (var day in days.Select(d => d.Date).Distinct())
            {
                var folder = Path.Combine(root, kind, day.ToString("yyyyMMdd"));
                if (!Directory.Exists(folder))
                {
                    continue;
                }
                foreach (var file in Directory.GetFiles(folder))
                {
                    try
                    {
                        string text;
                        // FileShare.ReadWrite lets a file be read while the log manager still has
                        // it open for writing.
                        using (var stream = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        using (var reader = new StreamReader(stream))
                        {
                            text = reader.ReadToEnd();
                        }
                        // The comma-separated records are wrapped in brackets to parse as one JSON
                        // array; an empty file gives "[]", no records.
                        foreach (var record in JsonConvert.DeserializeObject<List<TRecord>>("[" + text + "]") ?? new List<TRecord>())
                        {
                            if (record != null)
                            {
                                // A duplicate id keeps the last record read.
                                records[id(record)] = record;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A file being written (or damaged) is left out; the rows it holds show without their text.
                        System.Diagnostics.Trace.TraceWarning("Log file {0} not read: {1}", file, ex.Message);
                    }
                }
            }
            return records;
        }

        /// <summary>Gives each log the text of its exception: its type and message, where it was raised, the inner exception.</summary>
        public static void FillExceptionTexts(List<ExceptionLog> logs)
        {
            // Each exception is looked up in the folder of the day of its DateTime.
            var texts = Read<ExceptionLogOuterFileData>("ExceptionLog", logs.Select(l => l.DateTime), r => r.Id);
            foreach (var log in logs)
            {
                ExceptionLogOuterFileData text;
                // A row that already has Data keeps it; the file is not consulted for it.
                if (string.IsNullOrEmpty(log.Data) && texts.TryGetValue(log.Id, out text))
                {
                    // Gives "Type: message", then the stack trace, then "Inner exception: ..."
                    // only when one was logged.
                    log.Data = string.Format("{0}: {1}\n{2}{3}", text.ExceptionType, text.Message, text.StackTrace,
                        string.IsNullOrEmpty(text.InnerException) ? string.Empty : "\nInner exception: " + text.InnerException);
                }
            }
        }
    }
}
