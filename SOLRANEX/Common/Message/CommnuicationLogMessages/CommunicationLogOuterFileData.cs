using System;

namespace Common.Message.CommnuicationLogMessages
{
    /// <summary>
    /// The messages of one communication log as written to the communication log files (the CommunicationLog row holds where they are).
    /// </summary>
    public class CommunicationLogOuterFileData
    {
        public long Id { get; set; }

        public string InternalReq { get; set; }

        public string InternalRes { get; set; }

        public string ExternalReq { get; set; }

        public string ExternalRes { get; set; }

        /// <summary>
        /// RequestDateTime and the four log times are text, while LastUpdateDate is a nullable
        /// DateTime. Parsing the text times is up to the reader.
        /// </summary>
        public string RequestDateTime { get; set; }

        public DateTime? LastUpdateDate { get; set; }

        public string InternalRequestLogDateTime { get; set; }

        public string InternalResponseLogDateTime { get; set; }

        public string ExternalRequestLogDateTime { get; set; }

        public string ExternalResponseLogDateTime { get; set; }

        /// <summary>
        /// Nullable, so a log without this id stays null rather than becoming 0.
        /// </summary>
        public int? PWMSId { get; set; }
    }
}
