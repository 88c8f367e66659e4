/*
 * Settings a view needs to draw one drop-down or multi-select list: control id, placeholder,
 * items, selected value, label, description and a required flag.
 */
using System.Collections.Generic;
using System.Web;

namespace Portal.Models
{
    public class ComboBoxModel
    {
        public string ControlId { get; set; }

        public string ControlName { get; set; }

        public string PlaceHolder { get; set; }

        public string optionLabel { get; set; }

        public List<System.Web.Mvc.SelectListItem> Items { get; set; }

        public string SelectedValue { get; set; }

        public string Label { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Kept as a string, not a bool, unlike IsRequired.
        /// </summary>
        public string Disabled { get; set; }

        public bool IsRequired { get; set; }
    }

    public class MultiSelectListModel
    {
        public string ControlId { get; set; }

        public string PlaceHolder { get; set; }

        public List<System.Web.Mvc.SelectListItem> Items { get; set; }

        /// <summary>
        /// A single string even when IsMultiSelect is true.
        /// </summary>
        public string SelectedValue { get; set; }

        public string Label { get; set; }

        public string Description { get; set; }

        public bool IsMultiSelect { get; set; }

        public bool IsRequired { get; set; }
    }
}
