/*
 * Drives the admin survey screens: a date-filtered, paged survey list with export, create and edit
 * of a survey, and a page for choosing and ordering a survey's questions. Index builds a search
 * request from grid state and filters, and keeps the total row count in TempData across pages.
 * SaveQuestionOrder stores the caller's serialized search filters in TempData and redirects to
 * Index, which picks them up so the list returns to the same search. QuestionsOrder joins the full
 * question catalogue with the survey's saved questions to mark which are chosen and in what order.
 */
using Common.DbPropertyLayer;
using Common.Message.SurveyMessages;
using Portal.Areas.SurveyManagement.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Web;
using System.Web.Mvc;
using Portal.Base;
using CTMS.Constants;
using Common.Exceptions;
using System.Web.Script.Serialization;
namespace Portal.Areas.SurveyManagement.Controllers
{
    [Authorize(Roles = "Admin")]
    public class SurveyController : BaseController
    {
        // GET: SurveyManagement/Survey
        public ActionResult Index(SurveySearchModel model)
        {

            // A search stored by SaveQuestionOrder before its redirect replaces whatever was
            // bound, so the list reopens on the filters and page the user left.
            if(TempData["SearchValues"] != null)
            {
                model = (SurveySearchModel)TempData["SearchValues"];
            }

            // Missing dates default to the last 24 hours.
            if (!model.DateFrom.HasValue)
                model.DateFrom = DateTime.Now.AddDays(-1);

            if (!model.DateTo.HasValue)
                model.DateTo = DateTime.Now;

            SearchSurveyReq request = new SearchSurveyReq();

            request.DisplayLength = model.DispalyLength;
            request.DisplayStart = (request.DisplayLength * model.grid_page) - request.DisplayLength;
            request.SortCol = model.grid_column;
            request.SortDir = model.grid_dir.ToString();
            request.DateFrom = model.DateFrom;
            // Adds 59 seconds to the end bound: 14:30:00 becomes 14:31:00 and then 14:30:59, so a
            // minute-precision end includes its whole minute.
            request.DateTo = model.DateTo.Value.AddMinutes(1).AddSeconds(-1);
            request.CurrentPage = model.grid_page;
            // A null or non-positive ticket number leaves the filter unset.
            if (model.TicketNo > 0)
            {
                request.TicketNo = model.TicketNo.Value;
            }

            if (model.IsForExport)
            {
                request.DisplayLength = int.MaxValue;
                request.DisplayStart = 0;
            }

            // Past the first page the backend is handed the total remembered from the previous
            // page, which is 0 if TempData has none; on the first page it gets 0.
            request.TotalCountParam = request.DisplayStart == 0 ? 0 : Convert.ToInt32(TempData["TotalCount"]);


            request.IsForExport = model.IsForExport;

            var responseResult = SecureExecute(CommunicationHelper.SurveyManagementHelper.Instance.SearchSurvey, request);

            if (model.IsForExport)
            {
                if (responseResult != null && responseResult.Success == Framework.Definitions.SuccessEnum.SUCCESS && !string.IsNullOrWhiteSpace(responseResult.ExportFileUrl))
                {
                    return Json(new { fileUrl = GetExportFileUrl(responseResult.ExportFileUrl), Success = true }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    return Json(new { Success = false }, JsonRequestBehavior.AllowGet);
                }
            }
            else
            {
                if (responseResult != null)
                {
                    model.Surveys = responseResult.Surveys;
                }
                else
                {
                    model.Surveys = new List<SearchSurvey>() { };
                }
                // The same rule applies to the count shown: fresh from the response on page one or
                // when nothing is stored, otherwise the stored total.
                model.ItemsCount = request.DisplayStart == 0 || TempData["TotalCount"] == null ? (responseResult != null ? responseResult.TotalCount : 0)
                    : Convert.ToInt32(TempData["TotalCount"]);

                model.CurrentPage = model.grid_page;
                model.grid_column = "Id";

                TempData["TotalCount"] = model.ItemsCount;

                if (Request.IsAjaxRequest())
                    return PartialView("_ViewAllRecords", model);
                else return View(model);
            }



        }

        public ActionResult Create(int editID)
        {

            SurveyViewModel viewModel = new SurveyViewModel();

            // Only ids above NEWRECORD_FLAG are fetched; otherwise Survey stays null for a new
            // entry.
            if (editID > WebConstants.NEWRECORD_FLAG)
            {

                FetchSurveyReq fetchRequest = new FetchSurveyReq()
                {
                    Id = editID
                };

                var response = SecureExecute(CommunicationHelper.SurveyManagementHelper.Instance.FetchSurvey, fetchRequest);

                if (response.Survey == null)
                {
                    throw new SOLRANEXNotAuthorizedException(PortalConstants.ListOfControllerNames.NOT_AUTORIZED_EXCEPTION_CONTROLLER_NAME.Translate());
                }

                viewModel.Survey = response.Survey;
            }
            
            return View("_Update", viewModel);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(SurveyViewModel model)
        {
            SaveSurveyReq request = ComposeSaveRequest(model);

            var response = SecureExecute(CommunicationHelper.SurveyManagementHelper.Instance.SaveSurvey, request);

            // Only the first backend error is shown, and the posted model is re-rendered so the
            // user's input is kept.
            if (response.Success != Framework.Definitions.SuccessEnum.SUCCESS)
            {
                ModelState.AddModelError("", response.Errors[0]);
                return PartialView("_Update", model);
            }



            return JavaScript("window.location.reload();");
        }

        public SaveSurveyReq ComposeSaveRequest(SurveyViewModel model)
        {
            SaveSurveyReq request = new SaveSurveyReq();
            request.Survey = model.Survey;

            // CreateDate is stamped only for new surveys (Id 0 or less); an edit keeps whatever
            // CreateDate was posted.
            if (!(request.Survey.Id > 0))
                request.Survey.CreateDate = DateTime.Now;

            return request;
        }
        public ActionResult QuestionsOrder(int editID)
        {
            QuestionsOrderViewModel model = new QuestionsOrderViewModel();

            FetchSurveyReq fetchRequest = new FetchSurveyReq()
            {
                Id = editID
            };

            FetchSurveyRes response = SecureExecute(CommunicationHelper.SurveyManagementHelper.Instance.FetchSurvey,
                fetchRequest);

            Survey survey = response.Survey;

            FetchAllQuestionsForSurveyReq allQuestionsRequest = new FetchAllQuestionsForSurveyReq();
            FetchAllQuestionsForSurveyRes allQuestionsResponse = SecureExecute(CommunicationHelper.SurveyManagementHelper.Instance.FetchAllQuestionsForSurvey, 
                allQuestionsRequest);

            if(allQuestionsResponse != null && allQuestionsResponse.QuestionForSurvey != null)
            {
                // Every question starts unselected; the loop below flags the ones already on the
                // survey.
                model.AllQuestions = allQuestionsResponse.QuestionForSurvey.ConvertAll(
                new Converter<QuestionForSurvey, OrderQuestion>(h => new OrderQuestion
                {
                    ID = h.Id,
                    Name = h.QuestionTitle,
                    IsSelected = false
                })); ;
            }

            List<OrderQuestion> orderQuestionList = new List<OrderQuestion>();
            if (survey != null)
            {
                model.Id = survey.Id;
                model.Name = survey.Title;
                FetchAllSurveyQuestionsReq fetchAllSurveyQuestionsReq = new FetchAllSurveyQuestionsReq()
                {
                    SurveyId = survey.Id
                };

                var SurveyQuestions = SecureExecute(CommunicationHelper.SurveyManagementHelper.Instance.FetchAllSurveyQuestions,
                    fetchAllSurveyQuestionsReq);

                if(SurveyQuestions != null)
                {
                    // Saved questions are walked by QuestionOrder, so OrderQuestionsList comes out
                    // in saved order: order 2 for question 7 and order 1 for question 3 give [3,
                    // 7]. A saved question missing from the full list is skipped and not added.
                    foreach (var order in SurveyQuestions.SurveyQuestions.OrderBy(s => s.QuestionOrder))
                    {
                        OrderQuestion temp = model.AllQuestions.Find(s => s.ID == order.QuestionId);
                        if(temp != null)
                        {
                            // Flagging the shared AllQuestions entry also marks it selected in the
                            // catalogue the view shows.
                            temp.IsSelected = true;
                            orderQuestionList.Add(new OrderQuestion()
                            {
                                ID = order.QuestionId,
                                Name = temp.Name
                            });
                        }
                        else
                        {
                            continue;
                        }

                    }
                }
                    
            }
            model.OrderQuestionsList = orderQuestionList;

            return PartialView("_QuestionsOrder", model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult SaveQuestionOrder(QuestionsOrderViewModel model, string searchValues)
        {
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // searchValues is the list's search state as JSON; it is kept in TempData so Index,
            // reached by the redirect below, restores it.
            SurveySearchModel searchModel = serializer.Deserialize<SurveySearchModel>(searchValues);
            TempData["SearchValues"] = searchModel;
            // OrderQuestions is passed on unchanged as the posted string.
            SaveSurveyQuestionsReq saveSurveyQuestionsRequest = new SaveSurveyQuestionsReq()
            {
                SurveyId = model.Id,
                OrderQuestions = model.OrderQuestions
            };
            var SaveSurveyQuestions = SecureExecute(CommunicationHelper.SurveyManagementHelper.Instance.SaveSurveyQuestions,
                saveSurveyQuestionsRequest);

            // The list is shown again whatever the save returned.
            return RedirectToAction("Index");

        }
    }
}
