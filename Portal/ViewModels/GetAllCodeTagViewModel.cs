/*
 * Groups a list of CodeTagViewModel entries under one bank's name and logo, so many code tags can
 * be shown together.
 */
using System.Collections.Generic;
using System.Web;

namespace Portal.ViewModels
{
    public class GetAllCodeTagViewModel
    {
        public List<CodeTagViewModel> ListCodeTagModelView { get; set; }
        public string BankName { get; set; }
        public string BankLogo { get; set; }
        public string BankLogoFormat { get; set; }
    }
}
