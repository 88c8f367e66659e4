/*
 * Binds the system event log search to its request and response messages.
 */
using Common.Message.SystemLogMessages;

namespace SOLRANEX.LogManagement
{
    public class SearchSystemEventLog : SearchSystemEventLog<SearchSystemLogReq, SearchSystemLogRes>
    {
    }
}
