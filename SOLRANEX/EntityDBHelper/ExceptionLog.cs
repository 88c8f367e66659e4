/*
 * Entity for a logged exception with its text and time. The nullable CommunicationLogId lets an
 * entry exist without a linked communication log.
 */
using System;

namespace SOLRANEX.EntityDBHelper
{
    public class ExceptionLog
    {
        public long Id { get; set; }
        public string Data { get; set; }
        public long? CommunicationLogId { get; set; }
        public DateTime DateTime { get; set; }
        public int? FileIndex { get; set; }
        public string FilePrefix { get; set; }

        public virtual CommunicationLog CommunicationLog { get; set; }
    }
}
