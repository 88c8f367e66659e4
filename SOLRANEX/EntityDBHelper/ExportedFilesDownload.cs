/*
 * Entity recording an exported file's name and full path for one user id, with an optional status
 * and optional create and update times.
 */
using System;

namespace SOLRANEX.EntityDBHelper
{
    public class ExportedFilesDownload
    {
        public long Id { get; set; }
        public string ExportFileName { get; set; }
        public string ExportFileFullPath { get; set; }
        public int UserId { get; set; }
        public int? Status { get; set; }
        public DateTime? CreateDate { get; set; }
        public DateTime? UpdateDate { get; set; }
    }
}
