/*
 * Bank search model: result rows plus code, name and id filters over the shared search base.
 */
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;
using System.Collections.Generic;

namespace Portal.Areas.BankManagement.ViewModels
{
    public class BanksModel : SearchViewModelBase
    {
        public List<SearchBank> Banks { get; set; }
        public string BankCode { get; set; }
        public string BankName { get; set; }
        /// <summary>
        /// Not nullable, so an unset id binds as 0.
        /// </summary>
        public int BankId { get; set; }
    }
}
