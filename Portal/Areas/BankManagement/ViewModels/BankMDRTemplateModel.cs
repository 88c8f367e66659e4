/*
 * Bank MDR template search model that adds the found templates and a template name filter to the
 * shared search base.
 */
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;
using System.Collections.Generic;

namespace Portal.Areas.BankManagement.ViewModels
{
    public class BankMDRTemplateModel : SearchViewModelBase
    {
        public List<SearchBankMDRTemplate> BankMDRTemplates { get; set; }
        public string TemplateName { get; set; }
    }
}
