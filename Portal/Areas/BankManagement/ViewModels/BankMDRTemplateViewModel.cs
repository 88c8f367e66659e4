/*
 * Edit model for a bank MDR template that both derives from BankMDRTemplate and wraps one, adding
 * rate rows, exceptions, and bank and terminal type dropdown lists.
 */
using Common.DbPropertyLayer;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace Portal.Areas.BankManagement.ViewModels
{
    public class BankMDRTemplateViewModel : BankMDRTemplate
    {
        public BankMDRTemplate BankMDRTemplate { get; set; }
        public List<MDRTemplateVM> MDRTemplate { get; set; }
        public List<Common.Message.BankMessages.BankMDRExceptionalVM> BankMDRExceptional { get; set; }
        public List<SelectListItem> BankList { get; set; }
        public long? el_BankId { get; set; }
        public int TerminalTypeId { get; set; }
        public List<SelectListItem> TerminalTypeList { get; set; }
    }

    /// <summary>
    /// Adds an orderId to each MDR rate row, beside the inherited template fields.
    /// </summary>
    public class MDRTemplateVM : MDRTemplate
    {
        public int orderId { get; set; }
    }

}
