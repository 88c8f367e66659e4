/*
 * Holds the audit details log search: optional filters for ids, user, bank, terminal and date
 * range, plus the approval fields. It also carries the selection models for merchants, users,
 * approvers, makers, action types and operation types, and the SearchAuditDetailsLog rows that
 * were found. Most filters are nullable, so an unset filter can be told apart from zero. The
 * approval ids and status are not nullable and read as 0 when unset.
 */
using Portal.Areas.ViewModels;
using System;
using System.Collections.Generic;
using Common.DbPropertyLayer;
using System.Web.Mvc;
using Portal.Models;

namespace Portal.Areas.LogManagement.ViewModels
{
    public class AuditDetailsLogViewModel : SearchViewModelBase
    {
        public int? AuditLogId { get; set; }

        public int? AuditId { get; set; }

        public string UserName { get; set; }

        public long? BankId { get; set; }

        public int? TerminalNodeId { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string RequestFromUserType { get; set; }

        public int ApprovalMakerId { get; set; }

        public int ApprovalCheckerId { get; set; }

        /// <summary>
        /// The action and operation types are held here as single strings and again as the arrays
        /// below. Nothing in this class keeps the two forms in step.
        /// </summary>
        public string ActionTypeList { get; set; }

        public string OperationTypeList { get; set; }

        public string ApprovalMagicField { get; set; }

        public DateTime? ApprovalCreationDate { get; set; }

        public DateTime? ApprovalCheckingDate { get; set; }

        public long ApprovalId { get; set; }

        public long ApprovalParentId { get; set; }

        public int ApprovalStatus { get; set; }

        public string IPAddress { get; set; }

        public string Destination { get; set; }

        public List<SearchAuditDetailsLog> AuditDetailsLogs { get; set; }

        public List<SelectListItem> BankSelectList { get; set; }

        public ComboBoxModel TerminalListModel { get; set; }

        public int? merchantRefID { get; set; }

        public ComboBoxModel Merchants { get; set; }

        public int? userId { get; set; }

        public ComboBoxModel Users { get; set; }

        public int? approvalUserId { get; set; }

        public ComboBoxModel ApproverUsers { get; set; }

        public int? makerUserId { get; set; }

        public ComboBoxModel Makers { get; set; }

        public MultiSelectListModel ActionTypeListModel { get; set; }

        public MultiSelectListModel OperationTypeListModel { get; set; }

        /// <summary>
        /// These are arrays rather than single values, so several operation types or action types
        /// can be chosen at once.
        /// </summary>
        public string[] OperationTypes { get; set; }

        public string[] ActionTypes { get; set; }

        public string AuditSample { get; set; }
    }
}
