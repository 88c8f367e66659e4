/*
 * Maps one event log row: an optional time, free-text event data, a required integer type, and a
 * nullable parent id, subtype and file index.
 */
namespace Common.DbPropertyLayer
{
    using System;
    
    public class SystemEventLog
    {
        public virtual int ID { get; set; }
        public virtual Nullable<System.DateTime> DateTime { get; set; }
        public virtual string EventData { get; set; }
        public virtual int EventType { get; set; }
        public virtual Nullable<int> ParentEventLogId { get; set; }
        public virtual Nullable<int> EventSubType { get; set; }
        public virtual Nullable<int> FileIndex { get; set; }
    }
}
