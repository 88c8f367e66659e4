/*
 * The last heartbeat time for each terminal node; the row has no separate id.
 */
using System;
namespace Common.DbPropertyLayer
{
    public class TerminalsHeartBeat
    {
        public virtual int TerminalNodeId { get; set; }
        public virtual DateTime LastBeatTime { get; set; }
    }
}
