/*
 * Searches system event logs over a date range, either by scanning daily folders of JSON log files
 * on disk or by querying the database and filling in each row's event data from its log file. For
 * the four clock and timestamp event types, Execute collects file paths into the files dictionary
 * and pages through them. For any other type the database supplies the rows and a total count, and
 * each row's encrypted event data is read from its matching file and decrypted. Both paths read a
 * file with up to three attempts and parse its content as a bracket-wrapped JSON array. The work
 * runs on a background task, and GetExportFile turns the SystemLogs list that task fills into CSV
 * text.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message;
using Common.Message.SystemLogMessages;
using Framework.Definitions;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;
using SOLRANEX.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SOLRANEX.LogManagement
{
    /// <summary>
    /// Search operation bound to request and response types derived from SearchSystemLogReq and
    /// SearchSystemLogRes; Execute fills the response and GetExportFile renders it.
    /// </summary>
    public class SearchSystemEventLog<T, R> : Framework.Core.TransformOperationBase<T, R> where T : SearchSystemLogReq, new()
                                                                            where R : SearchSystemLogRes, new()
    
    {
        /// <summary>
        /// Maps a running position to a full file path, in day order and then in the order
        /// Directory.GetFiles returns within each day; the paging step in Execute reads it by
        /// position. Being an instance field, its entries last as long as the object.
        /// </summary>
        private Dictionary<int, string> files = new Dictionary<int, string>();
        /// <summary>
        /// Fixed report name exposed through the base class override.
        /// </summary>
        public override string ReportFileName
        {
            get
            {
                return "SystemLogReport";
            }
        }

        /// <summary>
        /// Runs the whole search inside Task.Run. For an ordinary request the caller waits for the
        /// task; for an export it returns at once and the task later saves the export. Success is
        /// set in both cases without looking at what happened inside the task.
        /// </summary>
        protected override void Execute(T requestParameter, R responseParameter)
        {

            var systemLogTask = Task.Run(() =>
            {
                
               int TotalCount = 0;
               // Root folder of the log files. When it is blank the file-scan branch does nothing,
               // and the database branch returns rows without file-based event data.
               string path =  SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.PathToSaveLogs);
               // These four event types are served only from files on disk; every other value goes
               // to the database branch.
               if (requestParameter.EventType == (int)LogEventType.ClockedIn || requestParameter.EventType == (int)LogEventType.ClockedOut ||
               requestParameter.EventType == (int)LogEventType.TimestampUnitTimeOut || requestParameter.EventType == (int)LogEventType.TimestampUnitTimeIn)
                {
                    if(!string.IsNullOrWhiteSpace(path))
                    {
                        string dir_file = string.Empty;
                        // Each event type has its own folder, named after the enum member followed
                        // by "LOG".
                        string FileName = ((LogEventType)requestParameter.EventType).ToString() + "LOG";
                        int indexer = 0;
                        dir_file = System.IO.Path.Combine(path, FileName);
                        // Nullable .Value throws when DateTimeFrom or DateTimeTo is null, so both
                        // bounds are required on this path.
                        DateTime startDate = requestParameter.DateTimeFrom.Value;
                        // The do-while visits every calendar day from DateTimeFrom through
                        // DateTimeTo inclusive, and always visits the first day even when the
                        // range is inverted.
                        do
                        {
                            // Builds a yyyyMMdd folder name by zero-padding month and day: month 3
                            // and day 7 give "0307" after the four-digit year.
                            string dirName = (startDate.Year.ToString() + (startDate.Month < 10 ? "0" : "") + startDate.Month.ToString() + (startDate.Day < 10 ? "0" : "") + startDate.Day.ToString());
                            string dir = System.IO.Path.Combine(dir_file, dirName);

                            if (System.IO.Directory.Exists(dir))
                            {
                                var fileBydate = System.IO.Directory.GetFiles(dir);
                                if (fileBydate.Length > 0)
                                {
                                    for(int i=0;i < fileBydate.Length; i++)
                                    {
                                        // indexer keeps counting across days, so the keys run from
                                        // 0 to Count-1 in visit order.
                                        this.files.Add(indexer++, fileBydate[i]);
                                    }
                                }
                            }
                            startDate = startDate.AddDays(1);
                        } while (startDate <= requestParameter.DateTimeTo.Value);
                        // On a later page the total is estimated as DisplayLength times the file
                        // count, e.g. 10 per page and 5 files give 50. On the first page it starts
                        // at 0 and grows by 10 for each file that has entries in range.
                        responseParameter.TotalCount = requestParameter.DisplayStart != 0 ? requestParameter.DisplayLength * this.files.Count : 0;
                        if (this.files.Count > 0)
                        {
                            // One file is treated as one page: DisplayStart 20 with DisplayLength
                            // 10 gives key 2, so reading starts at the third file collected.
                            int index_file = (requestParameter.DisplayStart / (requestParameter.DisplayLength));

                            do
                            {
                                dir_file = this.files[index_file];
                                if (System.IO.File.Exists(dir_file))
                                {
                                    responseParameter.SystemLogs = responseParameter.SystemLogs ?? new List<SearchSystemLog>();
                                    string EventDetails = string.Empty;
                                    bool readSuccess = false;
                                    int iterationCount = 0;
                                    // Up to three attempts to open the file with
                                    // FileShare.ReadWrite, so it can be read while another writer
                                    // holds it open, with a 500 ms pause after each failure. If
                                    // every attempt fails, EventDetails stays empty and parses as
                                    // an empty array.
                                    while (!readSuccess && iterationCount < 3)
                                    {
                                        try
                                        {
                                            iterationCount++;
                                            using (System.IO.FileStream fileStream = System.IO.File.Open(dir_file, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                                            {
                                                EventDetails = NuGet.StreamExtensions.ReadToEnd(fileStream);
                                                fileStream.Close();
                                            }
                                            readSuccess = true;
                                        }
                                        catch (Exception)
                                        {
                                            Thread.Sleep(500);
                                            readSuccess = false;
                                        }
                                    }
                                    try
                                    {
                                        // The content is wrapped in brackets so it parses as a
                                        // JSON array, which means the file is expected to hold
                                        // comma-separated objects; a null result becomes an empty
                                        // list.
                                        var actualLogs = JsonConvert.DeserializeObject<List<SystemLogOuterFileData>>($"[{EventDetails}]") ?? new List<SystemLogOuterFileData>();
                                        // The filter is lazy; Count() and the later Reverse() each
                                        // enumerate it again.
                                        var FilteredLogs = actualLogs.Where(s => s.EventDateTime >= requestParameter.DateTimeFrom
                                                                        && s.EventDateTime <= requestParameter.DateTimeTo);
                                        if (FilteredLogs.Count() > 0)
                                        {
                                            if (requestParameter.DisplayStart == 0)
                                                responseParameter.TotalCount += 10; // increment it with the added value so that the front-end grid is able to add more page indexes
                                            // Only the first file with entries in range fills
                                            // SystemLogs, newest first because of Reverse. Later
                                            // files are still read, but they only raise
                                            // TotalCount, and only on the first page.
                                            if (responseParameter.SystemLogs.Count == 0)
                                            {

                                                foreach (SystemLogOuterFileData eventLog in FilteredLogs.Reverse())
                                                {
                                                    responseParameter.SystemLogs.Add(new SearchSystemLog()
                                                    {

                                                        DateTime = eventLog.EventDateTime,
                                                        EventData = eventLog.EventData,
                                                        EventSubType = 0
                                                    });
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        // A parse error is logged and the loop moves on to the
                                        // next file.
                                        LogManager.LogException(exc, 0);
                                    }
                                }
                                index_file++;
                            } while (this.files.Count > index_file);
                        }
                    }
                }
                else
                {
                    // The database returns one page of rows, and each row carries the overall
                    // count, so the first row's TotalCount becomes the response total.
                    responseParameter.SystemLogs = SystemEventLogDBHelper.SearchSystemLogs(requestParameter); 
                    // Result is decrypted to be normal text
                    if (responseParameter.SystemLogs!=null && responseParameter.SystemLogs.Count > 0)
                    {
                        TotalCount = responseParameter.SystemLogs.First().TotalCount;
                        responseParameter.TotalCount = TotalCount;
                        if(!string.IsNullOrWhiteSpace(path))
                        {
                            string dir_file = string.Empty;
                            foreach (SearchSystemLog item in responseParameter.SystemLogs)
                            {
                                string FileName = ((LogEventType)item.EventType).ToString() + "LOG";
                                // The path is root, then the type folder, then the row's date as
                                // yyyyMMdd, then a file named FileIndex, an underscore, the type
                                // folder name and ".txt". Reading DateTime.Value requires every
                                // row to have a DateTime.
                                dir_file = System.IO.Path.Combine(path, FileName, item.DateTime.Value.Year.ToString() + (item.DateTime.Value.Month.ToString().Length <= 1 ? "0" + item.DateTime.Value.Month.ToString() : item.DateTime.Value.Month.ToString()) + (item.DateTime.Value.Day.ToString().Length <= 1 ? "0" + item.DateTime.Value.Day.ToString() : item.DateTime.Value.Day.ToString()), (item.FileIndex).ToString() + "_" + FileName + ".txt");
                                
                                // Rows of the four file-only types are skipped here, as are rows
                                // whose file does not exist; their EventData stays as the database
                                // returned it.
                                if (item.EventType != (int)LogEventType.ClockedIn && item.EventType != (int)LogEventType.ClockedOut &&
                                    item.EventType != (int)LogEventType.TimestampUnitTimeOut && item.EventType != (int)LogEventType.TimestampUnitTimeIn && System.IO.File.Exists(dir_file))
                                {
                                    string EventDetails = string.Empty;
                                    bool readSuccess = false;
                                    int iterationCount = 0;
                                    while(!readSuccess && iterationCount < 3)
                                    {
                                        try
                                        {
                                            iterationCount++;
                                            using (System.IO.FileStream fileStream = System.IO.File.Open(dir_file, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                                            {
                                                EventDetails = NuGet.StreamExtensions.ReadToEnd(fileStream);
                                                fileStream.Close();
                                            }
                                            readSuccess = true;
                                        }
                                        catch(Exception)
                                        {
                                            Thread.Sleep(500);
                                            readSuccess = false;
                                        }
                                    }
                                    try
                                    {
                                        var actualLogs = JsonConvert.DeserializeObject<List<SystemLogOuterFileData>>($"[{EventDetails}]") ?? new List<SystemLogOuterFileData>();
                                            // List.Remove drops only the first null entry in the
                                            // parsed list.
                                            actualLogs.Remove(null);
                                        // Looks up the file entry whose ID matches the row; a
                                        // negative index leaves the row's EventData unchanged.
                                        int ind = actualLogs.IndexOf(actualLogs.Find(p => p.ID == item.ID));
                                        if (ind >= 0)
                                        {
                                            // File entries hold RC5-encrypted event data, which is
                                            // decrypted into the response row.
                                            item.EventData = RC5DataEncryption.DecryptData(actualLogs[ind].EventData);
                                        }
                                    }
                                    catch(Exception exc)
                                    {
                                        LogManager.LogException(exc, 0);
                                    }
                                }
                            }
                        }
                        
                    }
                }
                // Runs inside the task after either branch has filled SystemLogs, so the export
                // sees the final list.
                CallGetAndSaveExportFile(requestParameter, responseParameter);
            });
            // Export requests do not block, so the response returned to the caller may not yet
            // hold the logs.
            if (!requestParameter.IsForExport)
                systemLogTask.Wait();

            responseParameter.Success = SuccessEnum.Success;

        }


        /// <summary>
        /// Builds CSV text from SystemLogs: a fixed header, then one line per log with ID,
        /// DateTime, EventType, ParentEventLogId and EventData passed through
        /// UnicodeSpecialCharacters. An empty list yields only the header.
        /// </summary>
        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {

            var ExportInformation = responseParameter.SystemLogs.Select(s => new { s.ID, s.DateTime, s.EventType, s.ParentEventLogId
                                                                , eventData = s.EventData.UnicodeSpecialCharacters() }).ToArray();

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("ID,DateTime,EventType,ParentEventLogId,EventData");
            if (ExportInformation.Any())
            {
                if (ExportInformation.ToList().Count > 0)
                {
                    int index = 0;
                    foreach (var Info in ExportInformation)
                    {
                        index++;
                        // Values are joined with commas and not quoted, and DateTime is formatted
                        // in the current culture's default format.
                        sb.AppendLine(string.Format("{0},{1},{2},{3},{4}", Info.ID, Info.DateTime, Info.EventType, Info.ParentEventLogId, Info.eventData));
                    }
                }
            }

            return sb;
        }

    }
}
