/*
 * Holds terminal activity rows, a system preference record and an isSearch flag on top of
 * SearchViewModelBase.
 */
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;
using System.Collections.Generic;

namespace Portal.ViewModels
{
    public class InactiveTerminalsViewModel : SearchViewModelBase
    {
        public bool isSearch { get; set; }

        public SystemPrefrence SystemPref { get; set; }

        public List<TerminalActvity> Terminals { get; set; }
    }
}
