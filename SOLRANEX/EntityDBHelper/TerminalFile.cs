/*
 * Entity for an uploaded terminal file: name, raw content bytes, upload time, whether it is
 * terminal specific, and its category.
 */
using System;

namespace SOLRANEX.EntityDBHelper
{
    public class TerminalFile
    {
        public int Id { get; set; }
        public string FileName { get; set; }
        /// <summary>
        /// The whole file is held in memory as a byte array.
        /// </summary>
        public byte[] FileContent { get; set; }
        public DateTime UploadDate { get; set; }
        public bool IsTerminalSpecific { get; set; }
        public int FileCategoryId { get; set; }

        public virtual FileCategory FileCategory { get; set; }
    }
}
