// Stand-in for Telerik.Web.Mvc (not served on NuGet): a node of a tree view as the portal builds it.
using System.Collections.Generic;

namespace Telerik.Web.Mvc.UI
{
    public class TreeViewItemModel
    {
        public TreeViewItemModel()
        {
            Items = new List<TreeViewItemModel>();
        }

        public string Text { get; set; }

        public string Value { get; set; }

        public string ImageUrl { get; set; }

        public bool Expanded { get; set; }

        public bool Checked { get; set; }

        public bool Enabled { get; set; } = true;

        public bool LoadOnDemand { get; set; }

        public List<TreeViewItemModel> Items { get; set; }
    }
}
