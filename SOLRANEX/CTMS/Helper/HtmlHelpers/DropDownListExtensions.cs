namespace CTMS.Helper.HtmlHelpers
{
    using Common.DbPropertyLayer;
    using System.Collections.Generic;
    using System.Web.Mvc;

    /// <summary>The lookups as the items of a drop-down list (see DropDownListHelper).</summary>
    public static class DropDownListExtensions
    {
        public static List<SelectListItem> ConvertSelectList(this List<Lookup> listLookup, string selectedValue = null)
        {
            // A null list gives an empty item list instead of reaching DropDownListHelper.
            return listLookup == null ? new List<SelectListItem>() : DropDownListHelper.ConvertSelectList(listLookup, selectedValue);
        }
    }
}
