/*
 * Serves admin-only pages for survey questions: a paged, sortable list with file export, and a
 * create/edit form whose answers travel as a JSON string. Index turns grid paging into a search
 * request, then returns either an export link or the rows, keeping the total row count in TempData
 * between page requests. GET Create loads a question or prepares a blank one; POST Create builds
 * the request with ComposeSaveRequest and, on success, has the browser reload.
 */
using Common.Message.SurveyMessages;
using Portal.Areas.SurveyManagement.ViewModels;
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Web;
using System.Web.Mvc;
using Portal.Base;
using CTMS.Constants;
using Common.Exceptions;
using Newtonsoft.Json;
using Common.DbPropertyLayer;

namespace Portal.Areas.SurveyManagement.Controllers
{
    [Authorize(Roles = "Admin")]
    public class QuestionsForSurveyController : BaseController
    {
        // GET: SurveyManagement/QuestionsForSurvey
        public ActionResult Index(QuestionsForSurveySearchModel model)
        {

            SearchQuestionsForSurveyReq request = new SearchQuestionsForSurveyReq();

            request.DisplayLength = model.DispalyLength;
            // Converts a 1-based page to a row offset: 10 rows per page on page 3 gives 10*3-10 =
            // 20, so rows 21 to 30 are fetched.
            request.DisplayStart = (request.DisplayLength * model.grid_page) - request.DisplayLength;
            request.SortCol = model.grid_column;
            request.SortDir = model.grid_dir.ToString();
            request.CurrentPage = model.grid_page;

            if (model.IsForExport)
            {
                // An export needs every row, so paging is lifted by asking for int.MaxValue rows
                // from the start.
                request.DisplayLength = int.MaxValue;
                request.DisplayStart = 0;
            }

            request.IsForExport = model.IsForExport;

            var responseResult = SecureExecute(CommunicationHelper.SurveyManagementHelper.Instance.SearchQuestionsForSurvey, request);

            if (model.IsForExport)
            {
                // Export answers as JSON; a link is returned only when the call succeeded and
                // produced a file URL, otherwise only Success false.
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
                    model.Surveys = new List<SearchQuestionsForSurvey>() { };
                }
                // The total comes fresh from the response on the first page or when TempData holds
                // none; later pages reuse the count saved by the previous request, and it is saved
                // again below for the next one.
                model.ItemsCount = request.DisplayStart == 0 || TempData["TotalCount"] == null ? (responseResult != null ? responseResult.TotalCount : 0)
                    : Convert.ToInt32(TempData["TotalCount"].ToString());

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

            QuestionsForSurveyViewModel viewModel = new QuestionsForSurveyViewModel();

            // Ids above NEWRECORD_FLAG are existing records; any other value opens a blank
            // question whose Id is the flag itself.
            if (editID > WebConstants.NEWRECORD_FLAG)
            {

                FetchQuestionsForSurveyReq fetchRequest = new FetchQuestionsForSurveyReq()
                {
                    Id = editID
                };

                var response = SecureExecute(CommunicationHelper.SurveyManagementHelper.Instance.FetchQuestionsForSurvey, fetchRequest);

                if (response.QuestionForSurvey == null)
                {
                    throw new SOLRANEXNotAuthorizedException(PortalConstants.ListOfControllerNames.NOT_AUTORIZED_EXCEPTION_CONTROLLER_NAME.Translate());
                }

                viewModel.QuestionForSurvey = response.QuestionForSurvey;
                if (response.QuestionsAnswerForSurvey != null)
                {
                    // Answers reach the view as a JSON string; with none, an empty array is
                    // serialized, so an existing question never yields a null string.
                    viewModel.AnswersListData = JsonConvert.SerializeObject(response.QuestionsAnswerForSurvey);
                }
                else
                {
                    viewModel.AnswersListData = JsonConvert.SerializeObject(new List<QuestionsAnswerForSurvey>());
                }
            }
            else
                viewModel.QuestionForSurvey = new QuestionForSurvey() { Id = WebConstants.NEWRECORD_FLAG };

            return PartialView("_Update", viewModel);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Create(QuestionsForSurveyViewModel model)
        {
            SaveQuestionsForSurveyReq request = ComposeSaveRequest(model);

            var response = SecureExecute(CommunicationHelper.SurveyManagementHelper.Instance.SaveQuestionsForSurvey, request);

            // On failure only the first backend error is shown, and the form partial is
            // re-rendered with the posted values.
            if (response.Success != Framework.Definitions.SuccessEnum.SUCCESS)
            {
                ModelState.AddModelError("", response.Errors[0]);
                return PartialView("_Update", model);
            }



            return JavaScript("window.location.reload();");
        }

        public SaveQuestionsForSurveyReq ComposeSaveRequest(QuestionsForSurveyViewModel model)
        {
            SaveQuestionsForSurveyReq request = new SaveQuestionsForSurveyReq();
            request.QuestionForSurvey = model.QuestionForSurvey;
            // A null AnswersListData leaves the answer list unassigned; text that is not a valid
            // JSON answer array is swallowed and replaced by an empty list, so the save still goes
            // ahead without answers.
            if(model.AnswersListData != null)
            {
                try
                {
                    request.QuestionsAnswerForSurvey = JsonConvert.DeserializeObject<List<QuestionsAnswerForSurvey>>(model.AnswersListData);
                }
                catch (Exception)
                {
                    request.QuestionsAnswerForSurvey = new List<QuestionsAnswerForSurvey>();
                }
            }

            return request;
        }
    }
}
