/*
 * Holds the audit action list search on top of SearchViewModelBase: the user name, user bank id
 * and session id, a minimum action date, and the AuditactionLog rows.
 */
using Common.DbPropertyLayer;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using Portal.Areas.ViewModels;

namespace Portal.Areas.LogManagement.ViewModels
{
    public class AuditActionViewModel : SearchViewModelBase
    {
        public string UserName { get; set; }

        /// <summary>
        /// Not nullable, so when unset it holds DateTime.MinValue rather than null.
        /// </summary>
        public DateTime MinActionDate { get; set; }

        public List<AuditactionLog> AuditActions { get; set; }
        public long UserBankId { get; set; }

        public string SessionId { get; set; }

    }
}
