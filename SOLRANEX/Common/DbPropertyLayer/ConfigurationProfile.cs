/*
 * A configuration version string with creation and last-modified times and two MD5 strings, one
 * for the compressed form.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class ConfigurationProfile
    {
        public virtual int Id { get; set; }

        public virtual DateTime CreatedDate { get; set; }

        public virtual string ConfigurationVersion { get; set; }

        public virtual DateTime? LastModifiedDate { get; set; }

        public virtual string VersionMd5 { get; set; }

        public virtual string CompressedVersionMd5 { get; set; }
    }
}
