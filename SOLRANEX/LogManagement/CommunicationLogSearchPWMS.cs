using System.Linq;
using Common.Message.AuditLogMessagess;
using Common.Message.CommnuicationLogMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;

namespace SOLRANEX.LogManagement
{
    /// <summary>
    /// The communication log (Log/CommunicationLogSearchPWMS): the exchanges of terminals and hosts between the dates, of
    /// a terminal or merchant, each with its internal and external request and response from the log files, encrypted
    /// for the way to the portal.
    /// </summary>
    public class CommunicationLogSearchPWMS : CommunicationLogSearchPWMS<CommunicationLogSearchPWMSReq, CommunicationLogSearchPWMSRes>
    {
    }

    public class CommunicationLogSearchPWMS<T, R> : TransformOperationBase<T, R>
        where T : CommunicationLogSearchPWMSReq, new()
        where R : CommunicationLogSearchPWMSRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.Logs = CommunicationLogDBHelper.SearchCommunicationLogsPWMS(requestParameter);
            // Every row carries the total of the whole search; an empty page gives 0.
            responseParameter.TotalCount = responseParameter.Logs.Count > 0 ? responseParameter.Logs.First().TotalCount : 0;
            // Only logs with an InsertionDate are looked up, and each day's files are read once
            // however many rows share that day.
            var messages = LogFiles.Read<CommunicationLogOuterFileData>("CommunicationLog",
                responseParameter.Logs.Where(l => l.InsertionDate.HasValue).Select(l => l.InsertionDate.Value), r => r.Id);
            foreach (var log in responseParameter.Logs)
            {
                CommunicationLogOuterFileData message;
                // A log whose record isn't in the files keeps its request and response fields as
                // the database gave them.
                if (messages.TryGetValue(log.Id, out message))
                {
                    log.InternalRequest = Encrypt(message.InternalReq);
                    log.InternalResponse = Encrypt(message.InternalRes);
                    log.ExternalRequest = Encrypt(message.ExternalReq);
                    log.ExternalResponse = Encrypt(message.ExternalRes);
                }
            }
            responseParameter.Success = SuccessEnum.Success;
        }

        private static string Encrypt(string text)
        {
            // Null and empty pass through unencrypted; only actual text is encrypted.
            return string.IsNullOrEmpty(text) ? text : RC5DataEncryption.EncryptData(text);
        }
    }
}
