/*
 * Extension callable on any value of an enum type that builds a SelectList of all the type's
 * members.
 */
namespace CTMS.Helper.HtmlHelpers
{
    using System;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Web.Mvc;
    using System.Web.Mvc.Html;

    public static class EnumToDropDownList
    {
      public static SelectList ToSelectList<TEnum>(this TEnum obj)
                    where TEnum : struct, IComparable, IFormattable, IConvertible
        {
            // For each member, Text is its name and Value is its Int32 value as a string; a member
            // Active = 2 gives "Active" and "2". The "Value" and "Text" arguments tell SelectList
            // which properties to read.
            return new SelectList(
                Enum.GetValues(typeof(TEnum))
                    .OfType<Enum>()
                    .Select(
                        x => new SelectListItem
                        {
                            Text = Enum.GetName(typeof(TEnum), x),
                            Value = Convert.ToInt32(x).ToString()
                        }),
                "Value",
                "Text");
        }        
    }
}
