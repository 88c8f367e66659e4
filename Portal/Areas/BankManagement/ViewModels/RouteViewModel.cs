/*
 * Edit model for one transaction route, with the bank and host dropdown lists.
 */
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Portal.Areas.BankManagement.ViewModels
{
    public class RouteViewModel
    {
        public TransactionRoute Route { get; set; }
        public List<SelectListItem> BankList { get; set; }
        public List<SelectListItem> HostList { get; set; }
    }
}
