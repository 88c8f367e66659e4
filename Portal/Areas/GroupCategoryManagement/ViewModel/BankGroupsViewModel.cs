/*
 * Lists a bank's groups for the Index page and adds them to the shared search model base.
 */
using System.Collections.Generic;
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;

namespace Portal.Areas.GroupCategoryManagement.ViewModel
{
    public class BankGroupsViewModel : SearchViewModelBase
    {
        public List<GroupCategoryCode> BankGroups { get; set; }


    }
}
