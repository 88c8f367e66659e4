using System.Collections.Generic;
using System.Web.Mvc;

namespace Portal.Models
{
    public class TreeControlModel
    {
        public string ControlId { get; set; }
        public List<System.Web.Mvc.SelectListItem> Items { get; set; }
    }
}
