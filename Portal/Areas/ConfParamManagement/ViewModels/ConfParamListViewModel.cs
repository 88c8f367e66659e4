/*
 * Holds the configuration-parameter search page. It carries the filter fields (bank, key, value
 * and system flag), the bank drop-down items and the result rows, plus the paging and export
 * fields inherited from SearchViewModelBase.
 */
using Common.DbPropertyLayer;
using Framework.Definitions;
using Common.Message;
using Common.Message.LookupMessages;
using CTMS.Constants;
using Portal.Areas.ViewModels;
using Portal.Base;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace Portal.Areas.ConfParamManagement.ViewModels
{
    public class ConfParamListViewModel : Portal.Areas.ViewModels.SearchViewModelBase
    {
        public List<SearchConfParameter> ConfParameters { get; set; }
        public List<SelectListItem> BankSelectList { get; set; }
        public long BankId { get; set; }
        public string ParamKey { get; set; }
        /// <summary>
        /// AllowHtml lets the value filter contain markup without MVC request validation rejecting
        /// the post.
        /// </summary>
        [AllowHtml]
        public string ParamValue { get; set; }       
        public bool SystemConfig { get; set; }

    }
}
