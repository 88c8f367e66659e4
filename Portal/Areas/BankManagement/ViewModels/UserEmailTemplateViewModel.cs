/*
 * Form model for a bank's email template of one int type, with an IsBody flag and a separate
 * EmailTemplateDisplay string.
 */
using System.Web;
using System.Web.Mvc;

namespace Portal.Areas.BankManagement.ViewModels
{
    public class UserEmailTemplateViewModel
    {
        public long BankId { get; set; }
        public string BankName { get; set; }
        public int EmailTemplateType { get; set; }
        /// <summary>
        /// AllowHtml lets the posted template contain markup without MVC request validation
        /// rejecting it.
        /// </summary>
        [AllowHtml]
        public string EmailTemplate { get; set; }
        public bool IsBody { get; set; }
        public string EmailTemplateDisplay { get; set; }
    }
}
