// Stand-in for Telerik.Web.Mvc (not served on NuGet): a tree-view node as the checked nodes come back in a post (model binding).
namespace Telerik.Web.Mvc.UI
{
    public class TreeViewItem
    {
        public string Text { get; set; }

        public string Value { get; set; }

        public bool Checked { get; set; }
    }
}
