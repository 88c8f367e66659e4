/*
 * Maps one change of a setting: when it happened, who made it, its label, and its old and new
 * values, with a total count.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class SearchConfigHistory
    {
        public virtual DateTime ActionDate { get; set; }
        public virtual string ActionName { get; set; }
        public virtual int AuditId { get; set; }
        public virtual string Label { get; set; }
        /// <summary>
        /// NewValue and OldValue are both held as text, whatever type the setting has.
        /// </summary>
        public virtual string NewValue { get; set; }
        public virtual string OldValue { get; set; }
        public virtual string UserName { get; set; }
        public virtual int TotalCount { get; set; }
    }
}
