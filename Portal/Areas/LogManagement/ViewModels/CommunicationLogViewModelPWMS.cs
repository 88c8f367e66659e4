/*
 * Holds the PWMS communication log search: an optional date range, string filters for terminal,
 * merchant, client, scheme and TahweelMID, their dropdown items, and the
 * CommunicationLogPwmsSearch rows.
 */
using Common.Message.TahweelMessages;
using Portal.Areas.ViewModels;
using System;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Portal.Areas.LogManagement.ViewModels
{
    public class CommunicationLogViewModelPWMS : SearchViewModelBase
    {
        public List<CommunicationLogPwmsSearch> Logs { get; set; }

        public DateTime? DateFrom { get; set; }

        public DateTime? DateTo { get; set; }

        /// <summary>
        /// These ids are strings here, unlike the int ids in CommunicationLogViewModel, so an unset
        /// filter is null rather than 0.
        /// </summary>
        public string TerminalId { get; set; }

        public string MerchantID { get; set; }

        public string ClientId { get; set; }

        public string Scheme { get; set; }
        public string TahweelMID { get; set; }

        public List<SelectListItem> TerminalList { get; set; }

        public List<SelectListItem> MerchantList { get; set; }

        public List<SelectListItem> TahweelMIDList { get; set; }
    }
}
