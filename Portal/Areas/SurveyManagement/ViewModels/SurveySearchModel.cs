/*
 * Survey list search state: a date range, an optional ticket number and the rows found; the
 * nullable fields may be left unbound.
 */
using Common.DbPropertyLayer;
using Portal.Areas.ViewModels;
using System;
using System.Collections.Generic;
using System.Web;

namespace Portal.Areas.SurveyManagement.ViewModels
{
    public class SurveySearchModel : SearchViewModelBase
    {
        public List<SearchSurvey> Surveys { get; set; }

        public DateTime? DateFrom { get; set; }

        public DateTime? DateTo { get; set; }

        public int? TicketNo { get; set; }

    }
}
