/*
 * Writes four kinds of log records (system events, portal action text, communication messages and
 * exceptions) to size-limited text files under the configured log path, and for most kinds also
 * saves a database row; SMS records go only to the database. Each file writer reads its settings
 * and calls CreateFolderAndFile to pick today's yyyyMMdd folder, the newest file in it and a file
 * index. Where it keeps a database row, it saves the row carrying that index, then serializes the
 * record as JSON and hands a Shared.SaveData to SaveDataInFile. SaveDataInFile creates the file,
 * rolls over to the next index, or appends, or queues the text to MessageQueueLogs instead when
 * MSMQ is enabled. Files hold comma-separated JSON objects without outer list brackets, which the
 * communication-log update path wraps back in brackets to read. Failures go to LogException, whose
 * own failures go to an ErrorLog.txt file.
 */
using Common.Constants;
using Common.Message.CommnuicationLogMessages;
using Common.Message.SystemLogMessages;
using System.Linq;
using System;
using System.IO;
using Framework.Manager;
using SOLRANEX.Security;
using NuGet;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Common.Constants.Resources;
using Common.Constants;
using Common.DbPropertyLayer;
using SOLRANEX.DBHelper;
using Framework.Interfaces;
using RestSharp;
using Common.Message;
using Framework.Definitions;
using System.Threading;
using System.ServiceModel;
using SOLRANEX.Utilities;

namespace Framework.Manager.CUBE
{
    /// <summary>
    /// All methods are instance members, but the locks below are static, so the serialization they
    /// give spans every instance in the process.
    /// </summary>
    class CubeLogManager : ILog
    {
        #region Constructors

        # endregion

        #region Methods
        public static readonly object logLock = new object();
        /// <summary>
        /// Held for the whole of LogException, so exception records from concurrent threads are
        /// written one at a time.
        /// </summary>
        public static readonly object exceptionLock = new object();
        /// <summary>
        /// Guards the communication-log files: both the in-place rewrite of an existing record and
        /// the append of a new one take it, so within this process a rewrite cannot overwrite a
        /// record appended at the same moment.
        /// </summary>
        private static readonly object communicationLogLock = new object();

        /// <summary>
        /// Removes one outer pair of square brackets so a one-element serialized list becomes a
        /// bare object that can follow a comma in a file; for example [{"Id":1}] becomes {"Id":1}
        /// and [] becomes an empty string, while null, one-character or unbracketed input is
        /// returned unchanged.
        /// </summary>
        private static string StripListBrackets(string data)
        {
            if (data != null && data.Length >= 2 && data.StartsWith("[") && data.EndsWith("]"))
            {
                return data.Substring(1, data.Length - 2);
            }
            return data;
        }

        /// <summary>
        /// Writes one system event into a folder named after the LogEventType plus LOG and returns
        /// nothing; any failure is passed to LogException instead of reaching the caller.
        /// </summary>
        public void LogMessage(string eventData, int eventType, int eventSubType, DateTime? dateTime = null, bool enableMSMQ = false)
        {

            try
            {
                Convert.ToBoolean(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.SaveEventInCSVFile, null));
                ConfParamDBHelper.GetConfParameterByParamKey(0, ConfParameterConstants.SaveEventInCSVFile);
                int eventLogId;
                var pathToSaveLogs = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.PathToSaveLogs);

                int sizeOfFileToSaveLogs = Convert.ToInt32(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.SizeOfFileToSaveLogs));
                // Casting an int to an enum never fails, so an eventType with no matching
                // LogEventType member uses its number as the folder name, e.g. 99 gives 99LOG.
                var textPath = $"{((LogEventType)eventType).ToString()}LOG";
                string Path = System.IO.Path.Combine(pathToSaveLogs, textPath);
                string FilePath = "";
                FileInfo myFile;

                // Path is both passed in and overwritten: on return it holds the day folder,
                // FilePath the newest file in it (or a new 0_ name) and myFile that file or null.
                var index = CreateFolderAndFile(out Path, out myFile, out FilePath, Path, textPath, sizeOfFileToSaveLogs);

                SystemLogOuterFileData systemLogOuterFileData;

                switch (eventType)
                {
                    // Event types 1, 3, 16 and 18 are written to file only: no database row is
                    // made, the ID keeps its default and the event text is stored as given.
                    case 1:
                    case 3:
                    case 16:
                    case 18:
                        {
                            systemLogOuterFileData = new SystemLogOuterFileData() { EventDateTime = dateTime ?? System.DateTime.Now, EventData = eventData };
                            break;
                        }
                    default:
                        {
                            // Every other type first gets a database row carrying the file index,
                            // and the row's ID is written into the file record to link the two.
                            var log = new SystemEventLog
                            {
                                DateTime = dateTime ?? System.DateTime.Now,
                                EventType = eventType,
                                EventSubType = eventSubType,
                                FileIndex = index
                            };
                            eventLogId = (int)SystemEventLogDBHelper.SaveSystemEventLog(log);
                            // The event text is passed through RC5DataEncryption.EncryptData
                            // before it is written; the ID and time are written as given.
                            systemLogOuterFileData = new SystemLogOuterFileData() { ID = eventLogId, EventDateTime = dateTime ?? System.DateTime.Now, EventData = RC5DataEncryption.EncryptData(eventData) };
                            break;
                        }
                }

                // A one-element list serializes with outer brackets, which SaveDataInFile strips
                // before writing.
                var systemLogOuterFileDataList = new List<SystemLogOuterFileData>();
                systemLogOuterFileDataList.Add(systemLogOuterFileData);
                #region saveDataInFile
                var eventTypeStr = Enum.GetName(typeof(LogEventType), eventType);
                var eventSubTypeStr = Enum.GetName(typeof(LogEventSubType), eventSubType);
                var data = JsonConvert.SerializeObject(systemLogOuterFileDataList);

                var saveData = new Shared.SaveData()
                {
                    FilePath = FilePath,
                    Data = data,
                    Textpath = textPath,
                    SizeOfFileToSaveLogs = sizeOfFileToSaveLogs,
                    MyFile = myFile,
                    Path = Path,
                    EnableMSMQ = enableMSMQ,
                    massageQueueType = Shared.MassageQueueType.LogMessage
                };
                // SaveDataInFile decides between creating, rolling over or appending from FilePath
                // and its current size.
                SaveDataInFile(saveData);
                #endregion

            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }


        /// <summary>
        /// Writes free text for a portal action into PortalLogs/yyyyMMdd/actionName, so each action
        /// gets its own subfolder and file series; no database row is saved.
        /// </summary>
        public async Task LogMessage(StringBuilder data, string actionName, bool enableMSMQ = false)
        {
            try
            {
                var pathToSaveLogs = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.PathToSaveLogs);
                string sizeOfFileToSaveLogs2 = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.SizeOfFileToSaveLogs);
                // An empty setting falls back to 512000 bytes here; the other writers pass the
                // setting straight to Convert.ToInt32.
                int sizeOfFileToSaveLogs = string.IsNullOrEmpty(sizeOfFileToSaveLogs2) ? 512000 : Convert.ToInt32(sizeOfFileToSaveLogs2);
                string Path = System.IO.Path.Combine(pathToSaveLogs, "PortalLogs");
                string FilePath = "";
                FileInfo myFile;
                // The true argument adds the action name as a subfolder under the day folder and
                // names new files 0_actionName.txt.
                CreateFolderAndFile(out Path, out myFile, out FilePath, Path, actionName, sizeOfFileToSaveLogs, true);
                #region save data in file
                var dataStr = data.ToString();

                Shared.SaveData saveData = new Shared.SaveData()
                {
                    FilePath = FilePath,
                    Textpath = actionName,
                    Data = dataStr,
                    SizeOfFileToSaveLogs = sizeOfFileToSaveLogs,
                    MyFile = myFile,
                    Path = Path,
                    EnableMSMQ = enableMSMQ,
                    EnableTask = true,
                    massageQueueType = Shared.MassageQueueType.LogMessage
                };

                SaveDataInFile(saveData);
                #endregion
            }
            catch (Exception ex)
            {
                // Failures here are not passed to LogException; they are appended to ErrorLog.txt
                // at the application root, and any failure of that append is ignored.
                try
                {
                    File.AppendAllText(System.Web.Hosting.HostingEnvironment.MapPath("~/ErrorLog.txt"), string.Format("At: {0}, {1}", System.DateTime.Now, ex.ToString() + Environment.NewLine));
                }
                catch
                {
                }
            }

        }

        /// <summary>
        /// Starts LogCommunicationMessage on a thread-pool task with isBackgroundJob set and
        /// returns at once without waiting. communicationLogId2 is never assigned, so the value
        /// returned is 0 whatever ID the background call produces; exceptions inside are handled by
        /// that method's own catch.
        /// </summary>
        public long LogCommunicationMessageAsync(string internalRequest = null, string internalResponse = null, string externalRequest = null, string externalResponse = null,
                                       long transactionLogId = 0, int? terminalNodeId = null, int? merchantRefId = null, int? messageTypeId = null, int? messageFormatId = null, int batchId = 0,
                                       string requestDateTime = null, long communicationLogId = 0, string serviceName = null
                                      , string internalRequestLogDateTime = null, string internalResponseLogDateTime = null, string externalRequestLogDateTime = null, string externalResponseLogDateTime = null
                                      , int? PWMSId = null, bool EnableMSMQ = false)
        {
            long communicationLogId2 = 0;
            Task.Run(() =>
            {
                return LogCommunicationMessage(internalRequest, internalResponse, externalRequest, externalResponse, transactionLogId,
                   terminalNodeId, merchantRefId, messageTypeId, messageFormatId, batchId, requestDateTime, communicationLogId, serviceName,
                   internalRequestLogDateTime, internalResponseLogDateTime, externalRequestLogDateTime, externalResponseLogDateTime, PWMSId, EnableMSMQ, true);
            });

            return communicationLogId2;
        }


        /// <summary>
        /// Records one request/response exchange. With communicationLogId 0 it inserts a database
        /// row and appends a new file record, returning the new ID; with a non-zero ID it updates
        /// that row and rewrites the matching file record in place, returning the ID once found. It
        /// returns 0 when no file holds the record, or when anything throws, after logging the
        /// exception against communicationLogId.
        /// </summary>
        public long LogCommunicationMessage(string internalRequest = null, string internalResponse = null, string externalRequest = null, string externalResponse = null,
                                      long transactionLogId = 0, int? terminalNodeId = null, int? merchantRefId = null, int? messageTypeId = null, int? messageFormatId = null, int batchId = 0,
                                      string requestDateTime = null, long communicationLogId = 0, string serviceName = null
                                     , string internalRequestLogDateTime = null, string internalResponseLogDateTime = null, string externalRequestLogDateTime = null, string externalResponseLogDateTime = null
                                     , int? PWMSId = null, bool enableMSMQ = false, bool isBackgroundJob = false)
        {
            try
            {
                int recordsInCommunicationLogFile = Convert.ToInt32(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.MaxRecordsInCommunicationLogFile));
                var pathToSaveLogs = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.PathToSaveLogs);
                string Path = "";

                int sizeOfFileToSaveLogs = Convert.ToInt32(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.SizeOfFileToSaveLogs));
                if (communicationLogId != 0)
                {
                    var log = new CommunicationLog
                    {
                        Id = communicationLogId,
                        TransactionLogId = transactionLogId,
                        TerminalNodeId = terminalNodeId,
                        MerchantRefId = merchantRefId,
                        MessageTypeId = messageTypeId,
                        MessageFormatId = messageFormatId,
                        BatchId = batchId,
                        LastUpdateDate = System.DateTime.Now,
                        RequestDateTime = requestDateTime,
                        ServiceName = serviceName
                    };
                    // The row is saved before any file is touched, so the database changes even
                    // when no file record matches.
                    var commLogId = CommunicationLogDBHelper.SaveCommunicationLog(log);

                    #region saveDataInFile

                    // Re-read because the row's InsertionDate, not today's date, decides which day
                    // folder holds the original record; a null InsertionDate makes .Value throw
                    // and the catch returns 0.
                    var communicationLog = CommunicationLogDBHelper.GetCommunicationLog(communicationLogId);
                   
                    var textPath = $"CommunicationLog";
                    var PathWithTextPathDirec = System.IO.Path.Combine(pathToSaveLogs, textPath);
                    if (!Directory.Exists(PathWithTextPathDirec))
                    {
                        Directory.CreateDirectory(PathWithTextPathDirec);
                    }
                    // Zero-pads month and day to two digits, e.g. month 3 and day 7 give 03 and
                    // 07, matching the yyyyMMdd folder names CreateFolderAndFile builds.
                    var PathWithYearMonthDayDircetory = $"{communicationLog.InsertionDate.Value.Year}{(communicationLog.InsertionDate.Value.Month.ToString().Length <= 1 ? "0" + communicationLog.InsertionDate.Value.Month : communicationLog.InsertionDate.Value.Month.ToString())}{(communicationLog.InsertionDate.Value.Day.ToString().Length <= 1 ? "0" + communicationLog.InsertionDate.Value.Day : communicationLog.InsertionDate.Value.Day.ToString())}";
                    Path = System.IO.Path.Combine(PathWithTextPathDirec, PathWithYearMonthDayDircetory);
                    if (!Directory.Exists(Path))
                    {
                        Directory.CreateDirectory(Path);
                    }

                    // Carries the new values; only the non-empty ones are copied onto the stored
                    // record below.
                    CommunicationLogOuterFileData communicationLogOuterFileData = new CommunicationLogOuterFileData()
                    {
                        Id = communicationLogId,
                        InternalReq = internalRequest,
                        InternalRes = internalResponse,
                        ExternalReq = externalRequest,
                        ExternalRes = externalResponse,
                        RequestDateTime = log.RequestDateTime,
                        LastUpdateDate = log.LastUpdateDate,
                        InternalRequestLogDateTime = internalRequestLogDateTime,
                        InternalResponseLogDateTime = internalResponseLogDateTime,
                        ExternalRequestLogDateTime = externalRequestLogDateTime,
                        ExternalResponseLogDateTime = externalResponseLogDateTime,
                        PWMSId = PWMSId
                    };

                    #region save in files
                    // Held across read, search and rewrite so no concurrent update or append in
                    // this process changes a file between its read and its rewrite.
                    lock (communicationLogLock)
                    {
                    // Every file of that day is scanned in turn until one holds the record.
                    var filesInDir = Directory.GetFiles(Path);

                    for (int currFileIndex = 0; currFileIndex < filesInDir.Length; currFileIndex++)
                    {
                        var filePath = filesInDir[currFileIndex];
                        bool archived = false;
                        int attemptsCount = 0;
                        string file = string.Empty;
                        // Up to three read attempts 500 ms apart; FileShare.ReadWrite lets the
                        // read open a file another handle is writing. If all attempts fail, file
                        // stays empty and yields no records.
                        while (!archived && attemptsCount < 3)
                        {
                            try
                            {
                                attemptsCount += 1;
                                using (FileStream fs = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                {
                                    file = fs.ReadToEnd();
                                    fs.Close();
                                }
                                archived = true;
                            }
                            catch (Exception ee)
                            {
                                Thread.Sleep(500);
                                archived = false;
                            }
                        }
                        #region update file
                        var matchingRecordIndex = 0;
                        #region deserialize file
                        // Files store comma-separated objects without outer brackets, so the
                        // content is wrapped in [ ] before deserializing; a file that could not be
                        // read gives [] and an empty list.
                        var communicationLogOuterFileDataList = JsonConvert.DeserializeObject<List<CommunicationLogOuterFileData>>($"[{file}]") ?? new List<CommunicationLogOuterFileData>();
                        // Removes the first null entry, if any, before the ID search dereferences
                        // entries.
                        communicationLogOuterFileDataList.Remove(null);
                        // -1 when no record in this file has the requested ID.
                        matchingRecordIndex = communicationLogOuterFileDataList.IndexOf(communicationLogOuterFileDataList.Find(p => p.Id == communicationLogId));
                        #endregion
                        if (matchingRecordIndex >= 0)
                        {
                            // Each of these six fields keeps its stored value when the incoming
                            // one is null or empty, so a later call can add the response without
                            // erasing the request logged earlier; the four LogDateTime fields and
                            // PWMSId are not merged here.
                            communicationLogOuterFileDataList[matchingRecordIndex].RequestDateTime = string.IsNullOrEmpty(communicationLogOuterFileData.RequestDateTime) ? communicationLogOuterFileDataList[matchingRecordIndex].RequestDateTime : communicationLogOuterFileData.RequestDateTime;
                            // log.LastUpdateDate was set to the current time above, so the stored
                            // record takes the new time.
                            communicationLogOuterFileDataList[matchingRecordIndex].LastUpdateDate = string.IsNullOrEmpty(communicationLogOuterFileData.LastUpdateDate.Value.ToString()) ? communicationLogOuterFileDataList[matchingRecordIndex].LastUpdateDate : communicationLogOuterFileData.LastUpdateDate;
                            communicationLogOuterFileDataList[matchingRecordIndex].InternalReq = string.IsNullOrEmpty(communicationLogOuterFileData.InternalReq) ? communicationLogOuterFileDataList[matchingRecordIndex].InternalReq : communicationLogOuterFileData.InternalReq;
                            communicationLogOuterFileDataList[matchingRecordIndex].InternalRes = string.IsNullOrEmpty(communicationLogOuterFileData.InternalRes) ? communicationLogOuterFileDataList[matchingRecordIndex].InternalRes : communicationLogOuterFileData.InternalRes;
                            communicationLogOuterFileDataList[matchingRecordIndex].ExternalReq = string.IsNullOrEmpty(communicationLogOuterFileData.ExternalReq) ? communicationLogOuterFileDataList[matchingRecordIndex].ExternalReq : communicationLogOuterFileData.ExternalReq;
                            communicationLogOuterFileDataList[matchingRecordIndex].ExternalRes = string.IsNullOrEmpty(communicationLogOuterFileData.ExternalRes) ? communicationLogOuterFileDataList[matchingRecordIndex].ExternalRes : communicationLogOuterFileData.ExternalRes;
                            // The whole list is re-serialized and its brackets stripped, keeping
                            // the file's bracketless format.
                            string data = JsonConvert.SerializeObject(communicationLogOuterFileDataList);
                            data = StripListBrackets(data);
                            if (enableMSMQ)
                            {
                                // With MSMQ the rewritten content and target path are queued
                                // instead of written here.
                                MessageQueueLogs.SendMessage(data, filePath, Shared.LogType.writing, Shared.MassageQueueType.LogCommunicationMessage);
                            }
                            else
                            {
                                bool archived2 = false;
                                int attemptsCount2 = 0;
                                while (!archived2 && attemptsCount2 < 3)
                                {
                                    try
                                    {
                                        attemptsCount2 += 1;
                                        // new StreamWriter(path) truncates the file, so it is
                                        // replaced by the full rewritten content; up to three
                                        // attempts 500 ms apart.
                                        using (StreamWriter sw = new StreamWriter(filePath))//Create log file
                                        {
                                            sw.Write(data);
                                            sw.Close();
                                        }
                                        archived2 = true;
                                    }
                                    catch (Exception ee)
                                    {
                                        Thread.Sleep(500);
                                        archived2 = false;
                                    }
                                }
                            }
                        }
                        #endregion
                        // Stops at the first file containing the record; if none does, control
                        // leaves the loop and the method returns 0.
                        if (matchingRecordIndex >= 0) return log.Id;
                    }
                    }
                    #endregion
                    #endregion
                }
                else
                {
                    var textPath = $"CommunicationLog";
                    string filePath = "";

                    FileInfo myFile;
                    // Same day-folder and file selection as the other writers, with
                    // CommunicationLog as folder and file name; the index is stored in the row so
                    // the record's file can be found later.
                    var index = CreateFolderAndFile(out Path, out myFile, out filePath, System.IO.Path.Combine(pathToSaveLogs, textPath), $"CommunicationLog", sizeOfFileToSaveLogs);

                    #region save data in DB

                    var log = new CommunicationLog
                    {
                        TransactionLogId = transactionLogId == 0 ? (long?)null : transactionLogId,
                        TerminalNodeId = terminalNodeId,
                        MerchantRefId = merchantRefId,
                        MessageTypeId = messageTypeId,
                        MessageFormatId = messageFormatId,
                        BatchId = batchId == 0 ? 0 : batchId,
                        InsertionDate = System.DateTime.Now,
                        LastUpdateDate = System.DateTime.Now,
                        RequestDateTime = requestDateTime,
                        ServiceName = serviceName,
                        FileIndex = index,
                        FilePrefix = (Common.Constants.Resources.SOLRANEX_App_GlobalResources.EnvironmentName == EnvironmentName.Dev.ToString() ? SOLRANEX.Utilities.GeneralUtilities.GetLogsFilePrefix() : string.Empty)
                    };


                    // Saved first so the generated ID can be written into the file record.
                    var savedlogId = CommunicationLogDBHelper.SaveCommunicationLog(log);

                    #endregion

                    #region saveDataInFile

                    CommunicationLogOuterFileData communicationLogOuterFileData = new CommunicationLogOuterFileData()
                    {
                        Id = savedlogId,
                        InternalReq = internalRequest,
                        InternalRes = internalResponse,
                        ExternalReq = externalRequest,
                        ExternalRes = externalResponse,
                        RequestDateTime = log.RequestDateTime,
                        LastUpdateDate = log.LastUpdateDate,
                        InternalRequestLogDateTime = internalRequestLogDateTime,
                        InternalResponseLogDateTime = internalResponseLogDateTime,
                        ExternalRequestLogDateTime = externalRequestLogDateTime,
                        ExternalResponseLogDateTime = externalResponseLogDateTime,
                        PWMSId = PWMSId
                    };
                    #region serializeData

                    var communicationLogOuterFileDataList = new List<CommunicationLogOuterFileData>();
                    communicationLogOuterFileDataList.Add(communicationLogOuterFileData);
                    var data = JsonConvert.SerializeObject(communicationLogOuterFileDataList);
                    #endregion


                    var saveData = new Shared.SaveData()
                    {
                        FilePath = filePath,
                        Data = data,
                        Textpath = $"CommunicationLog",
                        SizeOfFileToSaveLogs = sizeOfFileToSaveLogs,
                        MyFile = myFile,
                        Path = Path,
                        EnableMSMQ = enableMSMQ,
                        massageQueueType = Shared.MassageQueueType.LogCommunicationMessage
                    };
                    // Taken so this append cannot interleave with an in-place rewrite of the same
                    // file by the update branch.
                    lock (communicationLogLock)
                    {
                        SaveDataInFile(saveData);
                    }

                    #endregion


                    return savedlogId;
                }
            }
            catch (Exception ex)
            {
                // The exception row is linked to communicationLogId, which is 0, meaning no link,
                // for inserts.
                LogException(ex, communicationLogId);
            }
            return 0;
        }


        /// <summary>
        /// Writes one exception: a database row first for the ID and file index, then a JSON file
        /// record with message, IP, source, stack trace, type and inner exception text. Returns the
        /// new row ID, or -1 for a null exception or any failure; settings are read before the null
        /// check.
        /// </summary>
        public long LogException(Exception exception, long communicationLogId = 0, bool enableMSMQ = false, string ip = null)
        {
            lock (exceptionLock)
            {
                try
                {
                    var pathToSaveLogs = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.PathToSaveLogs);
                    int sizeOfFileToSaveLogs = Convert.ToInt32(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.SizeOfFileToSaveLogs));
                    if (exception == null)
                    {
                        return -1;
                    }

                    var textPath = $"ExceptionLog";
                    string Path = System.IO.Path.Combine(pathToSaveLogs, textPath);
                    string FilePath = "";
                    FileInfo myFile;
                    var index = CreateFolderAndFile(out Path, out myFile, out FilePath, Path, textPath, sizeOfFileToSaveLogs);

                    var log = new ExceptionLog { DateTime = System.DateTime.Now };
                    // Only positive IDs link the record to a communication log; 0 leaves the link
                    // unset.
                    if (communicationLogId > 0)
                    {
                        log.CommunicationLogId = communicationLogId;
                    }

                    log.FileIndex = index;
                    log.FilePrefix = Common.Constants.Resources.SOLRANEX_App_GlobalResources.EnvironmentName == EnvironmentName.Dev.ToString() ? SOLRANEX.Utilities.GeneralUtilities.GetLogsFilePrefix() : string.Empty;
                    var savedlogId = ExceptionLogDBHelper.SaveExceptionLog(log);

                    var exceptionLogOuterFileData = new ExceptionLogOuterFileData()
                    {
                        Id = savedlogId,
                        ExceptionDateTime = log.DateTime,
                        Message = $"{exception.Message} -- IP: {ip}",
                        Source = exception.Source,
                        StackTrace = exception.StackTrace,
                        ExceptionType = exception.GetType().ToString()
                    };
                    if (exception.InnerException != null)
                    {
                        // InnerException.ToString gives the inner type, message and stack trace as
                        // one string.
                        exceptionLogOuterFileData.InnerException = exception.InnerException.ToString();
                    }

                    var exceptionLogOuterFileDataList = new List<ExceptionLogOuterFileData>();
                    exceptionLogOuterFileDataList.Add(exceptionLogOuterFileData);
                    var data = JsonConvert.SerializeObject(exceptionLogOuterFileDataList);

                    var saveData = new Shared.SaveData()
                    {
                        FilePath = FilePath,
                        Data = data,
                        Textpath = $"ExceptionLog",
                        SizeOfFileToSaveLogs = sizeOfFileToSaveLogs,
                        MyFile = myFile,
                        Path = Path,
                        EnableMSMQ = enableMSMQ,
                        massageQueueType = Shared.MassageQueueType.LogException
                    };
                    SaveDataInFile(saveData);

                    return savedlogId;
                }
                catch (Exception ex)
                {
                    try
                    {
                        try
                        {
                            // On failure the serialized exception is appended to ErrorLog.txt
                            // resolved against the current request; with no HttpContext the path
                            // is null, the append throws, and that is ignored.
                            File.AppendAllText(System.Web.HttpContext.Current?.Server?.MapPath("ErrorLog.txt"), string.Format("At: {0}, {1}", System.DateTime.Now, JsonConvert.SerializeObject(ex) + Environment.NewLine));
                        }
                        catch (Exception exx)
                        {

                        }
                    }
                    catch
                    {

                    }

                }
                return -1;
            }

        }

        /// <summary>
        /// Wraps the message and inner exception in a new Exception, so the record's Message is
        /// error and InnerException holds the wrapped one; as this Exception is never thrown, its
        /// stack trace is null. ip and enableMSMQ come in the opposite order to the other overload
        /// and are passed by position to match.
        /// </summary>
        public long LogException(string error, Exception innerException, long communicationLogId = 0, string ip = null, bool enableMSMQ = false)
        {
            Exception exception = new Exception(error, innerException);
            return LogException(exception, communicationLogId, enableMSMQ, ip);
        }


        #region logSMS

        /// <summary>
        /// Log SMS
        /// </summary>
        public long LogSMS(SMSAPIType api, string toMobileNumber = null, string sms = null, string status = null, long smsLogId = 0, long? BankId = null)
        {
            try
            {
                // A positive smsLogId updates only the status of that row and returns the same ID;
                // otherwise a new row is inserted with the current time and the API value's name.
                if (smsLogId > 0)
                {
                    var log = SmsLogDBHelper.GetSMSLog(smsLogId);
                    log.Status = status;
                    SmsLogDBHelper.SaveSMSLog(log);
                    return smsLogId;
                }
                else
                {
                    return SmsLogDBHelper.SaveSMSLog(new SmsLog { ToMobileNumber = toMobileNumber, SMS = sms, Status = status, API = api.ToString(), BankId = BankId, DateTime = System.DateTime.Now });
                }


            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            // -1 after any failure, which has already been passed to LogException.
            return -1;
        }

        #endregion logSMS


        /// <summary>
        /// Picks the folder and file for the next write and computes its index. The folder is
        /// folderpath/yyyyMMdd, plus textName when Task is true, created as needed. The file is the
        /// most recently written one there, or index_textName.txt with index 0 when the folder is
        /// empty. The index is the number before the first underscore of that file's name, raised
        /// by one once the file reaches sizeOfFileToSaveLogs, the same number SaveDataInFile uses
        /// for the rolled-over file.
        /// </summary>
        public int CreateFolderAndFile(out string path, out FileInfo myFile, out string filePath, string folderpath, string textName, int? sizeOfFileToSaveLogs, bool Task = false)
        {
            var index = 0;

            if (!Directory.Exists(folderpath))
            {
                Directory.CreateDirectory(folderpath);
            }

            // Day folder named yyyyMMdd with month and day zero-padded to two digits.
            path = System.IO.Path.Combine(folderpath, $"{System.DateTime.Now.Year}{(System.DateTime.Now.Month.ToString().Length > 1 ? System.DateTime.Now.Month.ToString() : "0" + System.DateTime.Now.Month.ToString())}{(System.DateTime.Now.Day.ToString().Length > 1 ? System.DateTime.Now.Day.ToString() : "0" + System.DateTime.Now.Day.ToString())}");
            if (Task)
            {
                path = System.IO.Path.Combine(path, textName);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            // Covers the case Task is false; when true the subfolder was already created above.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            DirectoryInfo directoryInfo = new DirectoryInfo(path);

            // Chosen by last write time, not by index, so the file most recently written is
            // reused.
            myFile = directoryInfo.GetFiles().Any() ? directoryInfo.GetFiles().OrderByDescending(f => f.LastWriteTime).First() : null;
            filePath = "";
            if (myFile == null)
            {
                if (Common.Constants.Resources.SOLRANEX_App_GlobalResources.EnvironmentName == EnvironmentName.Dev.ToString())
                {
                    // In Dev the new file name carries the GetLogsFilePrefix value between index
                    // and name.
                    filePath = System.IO.Path.Combine(path, $"{index}_{SOLRANEX.Utilities.GeneralUtilities.GetLogsFilePrefix()}_{textName}.txt");
                }
                else
                {
                    filePath = System.IO.Path.Combine(path, $"{index}_{textName}.txt");
                }

            }
            else
            {
                filePath = System.IO.Path.Combine(path, $"{myFile.Name}");
            }
            // When the folder was empty the new name does not exist yet, so this branch runs with
            // myFile set.
            if (File.Exists(filePath))
            {
                var underScoreIndex = myFile.Name.IndexOf("_");
                // File names must start with digits and an underscore; e.g. 3_ExceptionLog.txt
                // gives 3.
                index = Convert.ToInt32(myFile.Name.Substring(0, underScoreIndex));

                long b = new System.IO.FileInfo(filePath).Length;

                // With a limit of 512000, a 3_ExceptionLog.txt of 600000 bytes gives index 4, one
                // of 100000 bytes keeps 3; a null limit makes the comparison false, so the index
                // never advances.
                if (b >= sizeOfFileToSaveLogs)
                {

                    index += 1;


                }
            }
            return index;
        }

        /// <summary>
        /// Writes saveData.Data in one of three cases keyed on FilePath: the file does not exist,
        /// it has reached the size limit, or it has room. With EnableMSMQ each case queues the text
        /// and target path to MessageQueueLogs instead of touching the file. Unless EnableTask is
        /// set, Data is a serialized list whose brackets are stripped so the file builds up
        /// comma-separated objects.
        /// </summary>
        public void SaveDataInFile(Shared.SaveData saveData)
        {
            // New file: the data becomes the first record with no leading comma; up to three
            // attempts 500 ms apart.
            if (!File.Exists(saveData.FilePath))
            {
                bool archived = false;
                int attemptsCount = 0;
                while (!archived && attemptsCount < 3)
                {
                    try
                    {
                        if (!saveData.EnableTask)
                        {
                            // Repeating the strip on a retry changes nothing, as stripped object
                            // text starts with a brace rather than a bracket.
                            saveData.Data = StripListBrackets(saveData.Data);
                        }
                        if (saveData.EnableMSMQ)
                        {
                            MessageQueueLogs.SendMessage(saveData.Data, saveData.FilePath, Shared.LogType.writing, saveData.massageQueueType);
                            return;
                        }
                        else
                        {
                            attemptsCount += 1;
                            using (StreamWriter sw = File.CreateText(saveData.FilePath))//Create log file
                            {
                                sw.Write(saveData.Data);
                                sw.Close();
                            }
                            archived = true;
                        }

                    }
                    catch (Exception ee)
                    {
                        Thread.Sleep(500);
                        archived = false;
                    }
                }

            }
            else if (new System.IO.FileInfo(saveData.FilePath).Length >= saveData.SizeOfFileToSaveLogs)
            {
                var underScoreIndex = saveData.MyFile.Name.IndexOf("_");
                // E.g. MyFile 3_ExceptionLog.txt gives 4_ExceptionLog.txt, the index
                // CreateFolderAndFile returned and the caller stored in its row.
                var fileIndex = Convert.ToInt32(saveData.MyFile.Name.Substring(0, underScoreIndex)) + 1;
                bool archived = false;
                int attemptsCount = 0;
                while (!archived && attemptsCount < 3)
                {
                    try
                    {
                        attemptsCount += 1;
                        string fileName = string.Empty;
                        if (Common.Constants.Resources.SOLRANEX_App_GlobalResources.EnvironmentName == EnvironmentName.Dev.ToString())
                        {
                            fileName = $"{fileIndex.ToString()}_{SOLRANEX.Utilities.GeneralUtilities.GetLogsFilePrefix()}_{saveData.Textpath}.txt";
                        }
                        else
                        {
                            fileName = $"{fileIndex.ToString()}_{saveData.Textpath}.txt";
                        }

                        if (!saveData.EnableTask)
                        {
                            saveData.Data = StripListBrackets(saveData.Data); // this replace is in both, required
                        }
                        if (saveData.EnableMSMQ)
                        {
                            MessageQueueLogs.SendMessage(saveData.Data, System.IO.Path.Combine(saveData.Path, fileName), Shared.LogType.writing, saveData.massageQueueType);
                            attemptsCount = 3;
                            return;
                        }
                        else
                        {
                            // File.CreateText overwrites any file already having that name.
                            using (StreamWriter sw = File.CreateText(System.IO.Path.Combine(saveData.Path, fileName)))//Create log file
                            {
                                sw.Write(saveData.Data);
                                sw.Close();
                            }
                        }
                        archived = true;
                    }
                    catch (Exception ee)
                    {
                        Thread.Sleep(500);
                        archived = false;
                    }
                }

            }
            else
            {
                // Room left: the record is appended after a comma so the file stays readable once
                // wrapped in brackets; e.g. {"Id":1} then ,{"Id":2}.
                if (!saveData.EnableTask)
                {
                    saveData.Data = "," + StripListBrackets(saveData.Data);
                }
                if (saveData.EnableMSMQ)
                {
                    MessageQueueLogs.SendMessage(saveData.Data, saveData.FilePath, Shared.LogType.writing, saveData.massageQueueType);
                    return;
                }

                // Unlike the other two cases this append has no retry, so an I/O error propagates
                // to the caller's catch.
                using (StreamWriter sw = File.AppendText(saveData.FilePath))
                {
                    sw.Write(saveData.Data);
                    sw.Close();
                }
            }
        }


        #endregion
    }
}
