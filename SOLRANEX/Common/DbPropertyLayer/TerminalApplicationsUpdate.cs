/*
 * Links a terminal node to an application version, with an update date and an executed flag.
 */
using System;
namespace Common.DbPropertyLayer
{

    public class TerminalApplicationsUpdate
    {

        public virtual int Id { get; set; }
        public virtual int NodeId { get; set; }
        public virtual int ApplicationVersionId { get; set; }
        public virtual DateTime UpdateDate { get; set; }
        public virtual bool IsExecuted { get; set; }

    }
}
