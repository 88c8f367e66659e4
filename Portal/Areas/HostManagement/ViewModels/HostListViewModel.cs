/*
 * Search model for the host list: the base search fields, the chosen bank id and a nullable host
 * type, select lists for banks, host types and versions, and a Hosts string.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Portal.Areas.ViewModels;

namespace Portal.Areas.HostManagement.ViewModels
{
    public class HostListViewModel : SearchViewModelBase
    {
        public long BankId { get; set; }
        public List<SelectListItem> BankList { get; set; }
        public int? HostType { get; set; }
        public List<SelectListItem> HostTypeList { get; set; }
        public string Hosts { get; set; }
        public List<SelectListItem> VersionList { get; set; }
    }
}
