/*
 * Gathers a bank's SFTP connection details with cut-off times and paths for several kinds of file;
 * all members are virtual auto-properties with no logic.
 */
using System;

namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A bank with the settings of its auto-generated data transfer files.
    /// </summary>
    public class BankWithDtf
    {
        public virtual long Id { get; set; }

        public virtual string Code { get; set; }

        public virtual string Name { get; set; }

        public virtual string SftpUserName { get; set; }

        public virtual string SftpPassword { get; set; }

        public virtual string SftpUrl { get; set; }

        /// <summary>
        /// Nullable, so a row with no port stored keeps null rather than 0.
        /// </summary>
        public virtual int? PortNumber { get; set; }

        public virtual DateTime CutOffDateTime { get; set; }

        public virtual string FilePath { get; set; }

        public virtual int? SettlementType { get; set; }

        public virtual string SVAFilePath { get; set; }

        /// <summary>
        /// DTFCutOffDateTime and ClearingFileCutOffDateTime may be null, while CutOffDateTime is a
        /// plain DateTime that reads DateTime.MinValue if never set.
        /// </summary>
        public virtual DateTime? DTFCutOffDateTime { get; set; }

        public virtual string DTFFilePath { get; set; }

        public virtual DateTime? ClearingFileCutOffDateTime { get; set; }

        public virtual string ClearingFilePath { get; set; }

        public virtual string FraudReportFilePath { get; set; }
    }
}
