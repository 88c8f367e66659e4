/*
 * Carries an audit search: a user name and optional bank filter, bank choices for a drop-down, and
 * per-session summaries with start and last times and counts of pages and actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace Portal.Models.AuditModels
{
    public class AuditModel
    {
        public string userName { get; set; }
        public Nullable<long> BankId { get; set; }
        /// <summary>
        /// Holds a query rather than a list, so its rows are produced only when it is enumerated.
        /// </summary>
        public IQueryable<AuditSummaryModel> Audits { get; set; }
        public List<SelectListItem> BankList { get; set; }
    }

    public class AuditSummaryModel
    {
        public string SessionID { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime LastTime { get; set; }
        public int AccessedPagesCount { get; set; }
        public string UserName { get; set; }
        public int ActionsCount { get; set; }
    }
}
