/*
 * Builds the billing report page by choosing which bank to query, filling the dropdown lists,
 * setting a dated report title, then fetching transaction or subscription fee totals through the
 * billing report helper. The result is a full view, a partial view for Ajax refreshes, or JSON
 * carrying an export link. Admin users pick from a sorted bank list, while other users are pinned
 * to their own profile's bank. The requested month is checked before any fetch, and a rejected
 * request gets a model error and empty result lists.
 */
using Common.DbPropertyLayer;
using Common.Message.LookupMessages;
using Common.Message.TransactionMessages;
using Common.Message.TransactionMessages.TransactionModels;
using CommunicationHelper;
using Framework.Definitions;
using SOLRANEX.Utilities;
using Portal.Base;
using Portal.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
namespace Portal.Controllers
{
	[AuthorizeRoles(new string[] { "Admin" })]
	public class ReportController : BaseController
	{
		public ActionResult BillingReport(BillingReportSearchModel model)
		{
			long? bankId = CurrentUser.Profile.BankId;
			// A missing profile bank becomes 0, which the later "> 0" checks read as no bank
			// chosen.
			long valueOrDefault = bankId.GetValueOrDefault();
			if (model == null)
			{
				model = new BillingReportSearchModel();
			}
			if (CurrentUser.Profile.UserType == "Admin")
			{
				var req = new FetchLookupReq
				{
					Entity = LookupEntities.Banks
				};
				FetchLookupRes lookups = this.SecureExecute<FetchLookupReq, FetchLookupRes>(LookupManagementHelper.Instance.GetLookup, req);
				// Value holds the bank id and DisplayName the label; the title lookup below
				// matches on Value as a string.
				model.BankList = new SelectList(lookups.Lookup, "Value", "DisplayName").ToList();
				model.BankList = model.BankList.OrderBy((SelectListItem b) => b.Text).ToList();
			}
			else
			{
				// Non-admin users always query their own bank, replacing any bank id that was
				// posted.
				model.BankId = valueOrDefault;
			}
			// These values match the FeeType branches below: 1 is transaction fees and 2 is
			// subscription fees.
			model.FeesTypeList = new List<SelectListItem>
			{
				new SelectListItem
				{
					Text = "Transaction",
					Value = "1"
				},
				new SelectListItem
				{
					Text = "Subscription",
					Value = "2"
				}
			};
			FetchBillingReportReq searchReq = new FetchBillingReportReq();
			if (model.BankId > 0L)
			{
				searchReq.BankId = model.BankId;
			}
			else
			{
				searchReq.BankId = valueOrDefault;
			}
			// Any FeeType other than 1, including an unset 0, gets the subscription report name.
			string text = ((model.FeeType != 1) ? Resources.PortalResource.BillingReportNameSubscriptions : Resources.PortalResource.BillingReportNameTransactions);
			if (model.BankId > 0L)
			{
				dynamic viewBag = base.ViewBag;
				object[] array = new object[4]
				{
					text,
					null,
					null,
					null
				};
				DateTime date = DateTime.Now.Date;
				// "yyy" pads the year to at least three digits, so a four-digit year prints in
				// full before month and day.
				array[1] = date.ToString("yyyMMdd");
				array[2] = "_";
				// Picks the display name of the bank whose Value equals the queried id and appends
				// it after the underscore.
				array[3] = model.BankList.FirstOrDefault((SelectListItem x) => x.Value == Convert.ToString(searchReq.BankId)).Text;
				viewBag.ReportTitle = string.Concat(array);
			}
			else
			{
				dynamic viewBag2 = base.ViewBag;
				object[] array2 = new object[2]
				{
					text,
					null
				};
				DateTime date = DateTime.Now.Date;
				array2[1] = date.ToString("yyyMMdd");
				viewBag2.ReportTitle = string.Concat(array2);
			}
			// The current month passes but later ones fail: with the clock in month 6, a ByDate in
			// month 6 of this year is accepted and month 7 is rejected.
			if (model.ByDate.Year < DateTime.Now.Year || (model.ByDate.Year == DateTime.Now.Year && model.ByDate.Month <= DateTime.Now.Month))
			{
				// Only Ajax requests must use the first of the month; full page loads with a later
				// day continue to the fetch.
				if (base.Request.IsAjaxRequest() && model.ByDate.Day > 1)
				{
					base.ModelState.AddModelError("Error", "Request by date must be first of month.");
					model.TransactionResultList = new List<TransactionTotalAmountModel>();
					model.SubscriptionFeesAmountList = new List<SubscriptionFees>();
					if (model.FeeType == 1)
					{
						return PartialView("_ViewAllRecords", model);
					}
					return PartialView("_ViewAllSubscriptionRecords", model);
				}
				searchReq.IsForExport = model.IsForExport;
				searchReq.IsSettlementReport = false;
				if (model.FeeType == 1)
				{
					searchReq.ByDate = model.ByDate;
					searchReq.FeesType = 1;
					FetchBillingReportRes response = this.SecureExecute<FetchBillingReportReq, FetchBillingReportRes>(BillingReportHelper.Instance.FetchBillingReport, searchReq);
					List<TransactionTotalAmountModel> source = new List<TransactionTotalAmountModel>();
					// A null list from the service leaves an empty result, and DispalyLength keeps
					// its previous value.
					if (response.TotalTransactionAmountList != null)
					{
						source = response.TotalTransactionAmountList;
						model.DispalyLength = source.Count;
					}
					model.TransactionResultList = source;
					model.DecimalFraction = response.DecimalFraction;
					model.TotalFeeAmount = response.TotalFeeAmount;
					model.VATPercentage = response.VATPercentage;
					// Export requests get JSON instead of a view, with status false when the fetch
					// failed or returned no file URL.
					if (model.IsForExport)
					{
						if (response != null && response.Success == SuccessEnum.Success && !string.IsNullOrWhiteSpace(response.ExportFileUrl))
						{
							return base.Json(new
							{
								url = GetExportFileUrl(response.ExportFileUrl),
								status = true
							}, JsonRequestBehavior.AllowGet);
						}
						return base.Json(new
						{
							status = false
						}, JsonRequestBehavior.AllowGet);
					}
					if (base.Request.IsAjaxRequest())
					{
						return PartialView("_ViewAllRecords", model);
					}
					return View(model);
				}
				if (model.FeeType == 2)
				{
					searchReq.ByDate = model.ByDate;
					searchReq.FeesType = 2;
					FetchBillingReportRes response2 = this.SecureExecute<FetchBillingReportReq, FetchBillingReportRes>(BillingReportHelper.Instance.FetchBillingReport, searchReq);
					List<SubscriptionFees> list = new List<SubscriptionFees>();
					// A nonzero Success value is treated as failure, and the first error message
					// is shown through ViewBag and ModelState.
					if (response2.Success != 0)
					{
						base.ViewBag.Error = response2.Errors.FirstOrDefault();
						base.ModelState.AddModelError("Error", response2.Errors.FirstOrDefault());
						if (base.Request.IsAjaxRequest())
						{
							model.SubscriptionFeesAmountList = list;
							return PartialView("_ViewAllSubscriptionRecords", model);
						}
						return View(model);
					}
					if (response2.TotalSubscriptionFeesAmountList != null)
					{
						list = response2.TotalSubscriptionFeesAmountList;
						model.DispalyLength = list.Count;
					}
					model.DecimalFraction = response2.DecimalFraction;
					model.SubscriptionFeesAmountList = list;
					model.VATPercentage = response2.VATPercentage;
					if (model.IsForExport)
					{
						if (response2 != null && response2.Success == SuccessEnum.Success && !string.IsNullOrWhiteSpace(response2.ExportFileUrl))
						{
							return base.Json(new
							{
								url = GetExportFileUrl(response2.ExportFileUrl),
								status = true
							}, JsonRequestBehavior.AllowGet);
						}
						return base.Json(new
						{
							status = false
						}, JsonRequestBehavior.AllowGet);
					}
					if (base.Request.IsAjaxRequest())
					{
						return PartialView("_ViewAllSubscriptionRecords", model);
					}
					return View(model);
				}
				// A FeeType other than 1 or 2 fetches nothing and falls through to the
				// _BillingReport view with an empty list.
				model.TransactionResultList = new List<TransactionTotalAmountModel>();
			}
			else
			{
				base.ModelState.AddModelError("Error", "Request by date must be less than this month");
				model.TransactionResultList = new List<TransactionTotalAmountModel>();
				model.SubscriptionFeesAmountList = new List<SubscriptionFees>();
				// A rejected month returns a partial view even for non-Ajax requests, choosing the
				// template by fee type.
				if (model.FeeType == 1)
				{
					return PartialView("_ViewAllRecords", model);
				}
				return PartialView("_ViewAllSubscriptionRecords", model);
			}
			return View("_BillingReport", model);
		}
	}
}
