/*
 * Form model for one Host: the Host entity itself, select lists of banks and versions, and a
 * BINsListData string.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Common.DbPropertyLayer;

namespace Portal.Areas.HostManagement.ViewModels
{
    public class HostViewModel
    {
        public string BINsListData { get; set; }
        public List<SelectListItem> Banks { get; set; }
        public Host Host { get; set; }
        public List<SelectListItem> Versions { get; set; }
    }
}
