/*
 * Form model for sending one R2P: the receiver, the amount, optional fixed and percentage
 * convenience fees, and bill, loyalty and reference text, with select lists for receivers and
 * terminals.
 */
using System.Collections.Generic;
using System.Web.Mvc;

namespace Portal.Areas.MerchantManagement.ViewModels
{
    public class SendR2PViewModel
    {
        public string BillNumber { get; set; }
        public string CustomerLabel { get; set; }
        public decimal? FixedConvenienceFees { get; set; }
        public string LoyaltyNumber { get; set; }
        public string MobileNumber { get; set; }
        public decimal? PercentageConvenienceFees { get; set; }
        public string PurposeOfTransaction { get; set; }
        public string ReceiverId { get; set; }
        public List<SelectListItem> ReceiverListModel { get; set; }
        public string ReceiverNumber { get; set; }
        public int ReceiverType { get; set; }
        public List<SelectListItem> TerminalListModel { get; set; }
        /// <summary>
        /// Nullable, so a post with no chosen terminal binds as null.
        /// </summary>
        public int? TerminalNodeId { get; set; }
        public string TipsEnabled { get; set; }
        public string TransactionReference { get; set; }
        /// <summary>
        /// Not nullable, unlike both fee fields.
        /// </summary>
        public decimal TxnAmount { get; set; }
    }
}
