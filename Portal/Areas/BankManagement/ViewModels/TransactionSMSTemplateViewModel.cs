/*
 * Form model for a bank's SMS template content for one transaction type, with the bank name.
 */
using System.Web;

namespace Portal.Areas.BankManagement.ViewModels
{
    public class TransactionSMSTemplateViewModel
    {
        public long BankId { get; set; }
        public string BankName { get; set; }
        public string TransactionType { get; set; }
        public string SMSTemplateContent { get; set; }
    }
}
