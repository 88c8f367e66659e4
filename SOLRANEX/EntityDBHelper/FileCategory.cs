/*
 * Named category entity whose TerminalFiles set is created empty in the constructor, so it is
 * never null on new objects.
 */
using System.Collections.Generic;

namespace SOLRANEX.EntityDBHelper
{
    public class FileCategory
    {
        public FileCategory()
        {
            this.TerminalFiles = new HashSet<TerminalFile>();
        }

        public int Id { get; set; }
        public string Name { get; set; }

        public virtual ICollection<TerminalFile> TerminalFiles { get; set; }
    }
}
