/*
 * Backs the category code assignment page. The bank's group codes and the other available codes
 * are kept as two lists of CategoryCodesOrder rows, each with a display label and a selection
 * flag.
 */
using System.Collections.Generic;
using Common.Constants;
using Common.DbPropertyLayer;

namespace Portal.Areas.GroupCategoryManagement.ViewModel
{
    public class GroupCodesViewModel
    {
        public long Id { get; set; }


        public List<CategoryCodesOrder> BankCategoryCodes { get; set; }

        public List<CategoryCodesOrder> CategoryCodes { get; set; }

        public int[] SelectedCategoryCodes { get; set; }

        public long GroupId { get; set; }

        public string GroupName { get; set; }
    }

    public class CategoryCodesOrder
    {
        public int Id { get; set; }

        public string CatName { get; set; }

        public string DisplayedCatName { get; set; }

        /// <summary>
        /// Set to true for codes already in the group and false for available ones when the page
        /// loads.
        /// </summary>
        public bool? IsSelected { get; set; }
    }
}
