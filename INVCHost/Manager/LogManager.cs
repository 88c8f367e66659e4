/*
 * Every public method picks an entry id and hands Write a kind name and an anonymous data object.
 * The id is either a fresh one from a process-wide counter or one the caller passes back. Write
 * wraps the data with the local time into a JSON envelope and appends it under a lock. Each method
 * returns the id it used so the caller can carry it into later entries. Write reads LogPath on
 * every call, so a changed setting takes effect on the next entry.
 */
using System;
using System.Configuration;
using System.IO;
using System.Threading;
using Newtonsoft.Json;

namespace INVCHost.Manager
{
    /// <summary>
    /// The invoice host's log (the ILog operations): one JSON line per entry in a daily file under the LogPath
    /// setting (default App_Data/Logs of the application). A communication log gets an id on its first entry and the
    /// later parts of the same exchange are written under it; an exception's id is the error ticket answered.
    /// </summary>
    public static class LogManager
    {
        private static readonly object fileLock = new object();
        /// <summary>
        /// The seed is the current second count modulo 100,000,000, times ten, so it stays below
        /// one billion; for example, 63,800,000,123 seconds gives 123, a seed of 1230 and a first
        /// id of 1231.
        /// </summary>
        private static int lastId = (int)(DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond % 100000000) * 10;

        public static void LogMessage(string eventData)
        {
            Write("Message", NextId(), new { eventData });
        }

        public static int LogCommunicationMessage(string internalRequest = null, string internalResponse = null,
                string externalRequest = null, string externalResponse = null, int transactionLogId = 0,
                long terminalId = 0, long merchantId = 0, int messageTypeId = 0, int messageFormatId = 0, int batchId = 0,
                string requestDateTime = null, int communicationLogId = 0)
        {
            // A positive communicationLogId continues that exchange's entry; zero or less starts a
            // new id.
            int id = communicationLogId > 0 ? communicationLogId : NextId();
            Write("Communication", id, new
            {
                internalRequest, internalResponse, externalRequest, externalResponse, transactionLogId, terminalId,
                merchantId, messageTypeId, messageFormatId, batchId, requestDateTime
            });
            return id;
        }

        public static int LogCommunicationMessageAsync(string internalRequest = null, string internalResponse = null,
                string externalRequest = null, string externalResponse = null, int transactionLogId = 0,
                long terminalId = 0, long merchantId = 0, int messageTypeId = 0, int messageFormatId = 0, int batchId = 0,
                string requestDateTime = null, int communicationLogId = 0)
        {
            // Forwards every argument unchanged and runs synchronously on the caller's thread,
            // returning the same id as LogCommunicationMessage.
            return LogCommunicationMessage(internalRequest, internalResponse, externalRequest, externalResponse, transactionLogId,
                terminalId, merchantId, messageTypeId, messageFormatId, batchId, requestDateTime, communicationLogId);
        }

        public static int LogException(Exception exception, int communicationLogId = 0)
        {
            int id = NextId();
            // A null exception is written as a null field rather than failing.
            Write("Exception", id, new { communicationLogId, exception = exception == null ? null : exception.ToString() });
            return id;
        }

        public static int LogException(string error, Exception innerException, int communicationLogId = 0)
        {
            int id = NextId();
            Write("Exception", id, new { communicationLogId, error, exception = innerException == null ? null : innerException.ToString() });
            return id;
        }

        public static int LogSMS(global::Common.Constants.SMSAPIType api, string toMobileNumber = null, string sms = null, string status = null, int smsLogId = 0, long? BankId = null)
        {
            // Follows the same reuse rule as communication logs: a positive smsLogId keeps that
            // id.
            int id = smsLogId > 0 ? smsLogId : NextId();
            Write("SMS", id, new { api = api.ToString(), toMobileNumber, sms, status, BankId });
            return id;
        }

        private static int NextId()
        {
            // Atomic increment, so concurrent callers never get the same id from this counter.
            return Interlocked.Increment(ref lastId);
        }

        private static void Write(string kind, int id, object data)
        {
            try
            {
                string folder = ConfigurationManager.AppSettings["LogPath"];
                if (string.IsNullOrWhiteSpace(folder))
                    folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "Logs");
                // Creating a folder that already exists does nothing, so this can run on every
                // entry.
                Directory.CreateDirectory(folder);
                string line = JsonConvert.SerializeObject(new { time = DateTime.Now, kind, id, data });
                // The lock orders appends only among threads of this process; the file name
                // follows the local date, which gives one file per day.
                lock (fileLock)
                    File.AppendAllText(Path.Combine(folder, "INVCHost-" + DateTime.Now.ToString("yyyyMMdd") + ".log"), line + Environment.NewLine);
            }
            catch (IOException)
            {
                // A log that can't be written must not fail the service it records.
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
