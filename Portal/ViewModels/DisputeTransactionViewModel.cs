/*
 * Gathers the amount, reason, action choice and merchant, terminal and node selections for a
 * dispute on a transaction, with an optional pipeline parent ID.
 */
using Portal.Models;
using System.Web.Mvc;

namespace Portal.ViewModels
{
    public class DisputeTransactionViewModel
    {
        public decimal TrxnAmount { get; set; }
        public string Reason { get; set; }
        public ComboBoxModel TransactionAction { get; set; }
        public ComboBoxModel Merchants { get; set; }
        public int merchantRefID { get; set; }
        public int TransactionActionId { get; set; }
        public ComboBoxModel Terminals { get; set; }
        public int NodeId { get; set; }
        public long? PipelineParentId { get; set; }
    }
}
