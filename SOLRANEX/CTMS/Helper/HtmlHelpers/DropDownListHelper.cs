/*
 * Turns lookup rows into dropdown items, using DisplayName as the text and Value as the value, in
 * the same order.
 */
namespace CTMS.Helper.HtmlHelpers
{
    using Common.DbPropertyLayer;
    using System.Collections.Generic;
    using System.Web.Mvc;

    public class DropDownListHelper
    {
        public static List<SelectListItem> ConvertSelectList(List<Lookup> listLookup, string selectedValue = null)
        {
            // With a non-blank selectedValue, each item whose Value equals it exactly (ordinal and
            // case-sensitive) is marked Selected; duplicates all get marked. A null, empty or
            // whitespace value marks none.
            if (!string.IsNullOrWhiteSpace(selectedValue)) {
                return listLookup.ConvertAll(x =>
                {
                    return new SelectListItem()
                    {
                        Text = x.DisplayName,
                        Value = x.Value,
                        Selected = (x.Value == selectedValue)
                    };
                }); }
            else {
                return listLookup.ConvertAll(x =>
                {
                    return new SelectListItem()
                    {
                        Text = x.DisplayName,
                        Value = x.Value
                    };
                });           
            }
        }
    }
}
