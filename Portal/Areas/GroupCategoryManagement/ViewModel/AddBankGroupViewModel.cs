/*
 * Form model for adding or editing a bank group. A new group keeps GroupId 0, and GroupName must
 * be filled in.
 */
using System.ComponentModel.DataAnnotations;
using Common.DbPropertyLayer;

namespace Portal.Areas.GroupCategoryManagement.ViewModel
{
    public class AddBankGroupViewModel
    {
        public long GroupId { get; set; }

        [Required(ErrorMessage = "Group Name is required")]
        public string GroupName { get; set; }

        /// <summary>
        /// Passed to the service as AutoSettlementDays.
        /// </summary>
        public int AutoSettelmentDays { get; set; }
    }
}
