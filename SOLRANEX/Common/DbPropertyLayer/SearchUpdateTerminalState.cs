/*
 * Maps a terminal's node id, terminal id, serial number and optional last update time, with a
 * total count.
 */
using System;
namespace Common.DbPropertyLayer
{
    public class SearchUpdateTerminalState
    {
        public virtual int NodeId { get; set; }
        public virtual decimal TerminalId { get; set; }
        public virtual string SerialNumber { get; set; }
        public virtual DateTime? LastUpdate { get; set; }
        public virtual int TotalCount { get; set; }
    }
}
