/*
 * Stores an uploaded file inside the row as a byte array, along with its name, upload time,
 * category id and a terminal-specific flag.
 */
using System;
namespace Common.DbPropertyLayer
{
    public class TerminalFile
    {

        public virtual int ID { get; set; }
        
        public virtual string FileName { get; set; }
       
        public virtual byte[] FileContent { get; set; }
      
        public virtual DateTime UploadDate { get; set; }
       
        public virtual bool IsTerminalSpecific { get; set; }
       
        public virtual int TerminalFileCategoryId { get; set; }
       
    }
}
