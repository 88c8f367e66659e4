/*
 * Holds grid paging and sort state: page number, column name and direction code.
 */
using System.Web;

namespace Portal.ViewModels
{
    public class SearchBaseViewModel
    {
        public int grid_page { get; set; }
        public string grid_column { get; set; }
        public int grid_dir { get; set; }
    }
}
