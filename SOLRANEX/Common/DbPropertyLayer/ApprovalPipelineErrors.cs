using System;

namespace Common.DbPropertyLayer
{
    /// <summary>
    /// An error met while a checker approved or rejected a pipeline.
    /// </summary>
    public class ApprovalPipelineErrors
    {
        public virtual long Id { get; set; }

        /// <summary>
        /// PipelineId refers to an ApprovalPipeline Id, and one pipeline may log several errors.
        /// </summary>
        public virtual long PipelineId { get; set; }

        public virtual string MessageError { get; set; }

        public virtual DateTime? RequestDate { get; set; }

        public virtual int? CheckerId { get; set; }
    }
}
