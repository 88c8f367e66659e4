/*
 * Lists inventory history rows for one terminal serial, with shared paging and an editID that is 0
 * when it is not bound.
 */
namespace Portal.Areas.TerminalManagement.ViewModels
{
    using System.Collections.Generic;
    using Common.DbPropertyLayer;
    using Portal.Areas.ViewModels;
    using System.Web.Mvc;

    public class InventoryTerminalHistoryViewModel : SearchViewModelBase
    {
        public List<SearchInventoryTerminalHistory> InventoryTerminalHistoryList { get; set; }

        public string TerminalSerial { get; set; }
        public int editID { get; set; }
    }
}
