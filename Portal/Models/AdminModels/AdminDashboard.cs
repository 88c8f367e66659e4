/*
 * View data for the admin area: counts of users, online users, terminals, terminal templates and
 * application versions, with the signed-in admin's id and type, plus a set of system-mode flags
 * and per-bank settlement modes.
 */
using System.Collections.Generic;
using Common.Constants;
using Common.Message.SysPrefrencesMessages;

namespace Portal.Models.AdminModels
{
    public class AdminDashboard
    {
        public int UsersCount { get; set; }

        public int OnlineUsersCount { get; set; }
        public int TerminalCount { get; set; }
        public int TerminalTemplateCount { get; set; }
        public int ApplicationVersionsCount { get; set; }
        public int AdminUserId { get; set; }
        public SystemUserType AdminUserType { get; set; }
    }

    public class SystemModeViewModel
    {
        public bool IsMaintenanceMode { get; set; }
        public bool IsRunningTransaction { get; set; }
        public bool IsSettlementMode { get; set; }
        public bool IsConnected { get; set; }
        public bool IsLoggedIn { get; set; }
        public int ItemsCount { get; set; }
        /// <summary>
        /// One entry per bank; stays null unless the caller sets it.
        /// </summary>
        public List<BankMode> BanksSettlementModes { get; set; }
    }
}
