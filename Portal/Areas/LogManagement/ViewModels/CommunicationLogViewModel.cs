/*
 * Holds the communication log search. The filters cover bank, dates, terminal, merchant, message
 * type and format, batch, ticket, transaction type, response code and service name. It also
 * carries the dropdown items for each list and the SearchCommunicationLog rows.
 */
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;

namespace Portal.Areas.LogManagement.ViewModels
{
    public class CommunicationLogViewModel : SearchViewModelBase
    {
        /// <summary>
        /// Most id filters are non-nullable and read as 0 when unset. Only BatchId and TicketNo,
        /// along with the two dates, can be null.
        /// </summary>
        public long BankId { get; set; }
        public List<SearchCommunicationLog> Logs { get; set; }

        public DateTime? DateFrom { get; set; }

        public DateTime? DateTo { get; set; }

        public int TerminalId { get; set; }

        public int TerminalNodeId { get; set; }

        public int merchantRefID { get; set; }

        public int MsgTypeId { get; set; }

        public int MsgFormatId { get; set; }

        public int? BatchId { get; set; }

        public long? TicketNo { get; set; }

        public int TxnTypeId { get; set; }

        public int ResponseCodeId { get; set; }

        public string ServiceName { get; set; }

        public List<SelectListItem> BankList { get; set; }

        public List<SelectListItem> TerminalList { get; set; }

        public List<SelectListItem> MerchantList { get; set; }

        public List<SelectListItem> MsgTypeList { get; set; }

        public List<SelectListItem> MsgFormatList { get; set; }

        public List<SelectListItem> ResponseCodeList { get; set; }

        public List<SelectListItem> TransactionTypeList { get; set; }
    }
}
