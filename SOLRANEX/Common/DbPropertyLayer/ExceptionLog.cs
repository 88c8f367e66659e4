/*
 * Stores one exception's data text and time, with an optional link to a CommunicationLog row and a
 * file index and prefix like those on CommunicationLog.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class ExceptionLog
    {
        public virtual long Id { get; set; }

        public virtual string Data { get; set; }

        public virtual long? CommunicationLogId { get; set; }

        public virtual DateTime DateTime { get; set; }

        public virtual int? FileIndex { get; set; }

        public virtual string FilePrefix { get; set; }

        /// <summary>The number of logs the search found (a search's rows).</summary>
        public virtual int TotalCount { get; set; }
    }
}
