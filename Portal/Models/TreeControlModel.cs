/*
 * Pairs a tree control's id with the Telerik tree items it shows.
 */
using System.Collections.Generic;
using Telerik.Web.Mvc.UI;

namespace Portal.Models
{
    public class TreeControlModel
    {
        public string ControlId { get; set; }
        public List<TreeViewItemModel> Items { get; set; }
    }
}
