/*
 * An uploaded application build: version number, file name and raw bytes, a GUID and an MD5
 * string, upload and version dates, a deleted flag, and optional bank and terminal type scope.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class ApplicationVersion
    {
        public virtual int Id { get; set; }

        public virtual string VersionNo { get; set; }

        public virtual string ApplicationFile { get; set; }

        public virtual Guid VersionGuid { get; set; }

        public virtual DateTime UploadDate { get; set; }

        public virtual DateTime? VersionDate { get; set; }

        public virtual byte[] ApplicationData { get; set; }

        public virtual string VersionMd5 { get; set; }

        public virtual bool IsDeleted { get; set; }

        public virtual long? BankId { get; set; }

        public virtual int? TerminalType_Id { get; set; }
    }
}
