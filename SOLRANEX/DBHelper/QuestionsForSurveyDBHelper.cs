/*
 * Provides stored-procedure data access for survey questions: fetch one by Id, list all, run a
 * paged and sorted search, and insert or update. Every call builds a Dapper DynamicParameters,
 * names a procedure from the Procedures member's ToString(), and hands both to DataAccessDapper.
 * SaveQuestionsForSurvey picks update for a positive Id and insert otherwise, using the matching
 * private wrapper.
 */
using System;
using System.Collections.Generic;
using Common.DbPropertyLayer;
using Common.Exceptions;
using SOLRANEX.Data;
using Dapper;
using Common.Message.SurveyMessages;
using Common.Constants;
using Common.Message;

namespace SOLRANEX.DBHelper
{
    #region QuestionsForSurveyDBHelper Helper
    public class QuestionsForSurveyDBHelper
    {
        /// <summary>
        /// Parameter names for the single-row lookup and the save procedures. The search method
        /// uses its own literal names instead.
        /// </summary>
        static string Id = "@Id";
        static string QuestionTitle = "@QuestionTitle";
        static string QuestionTitleAr = "@QuestionTitleAr";
        static string QuestionType = "@QuestionType";
        /// <param name="id">Id</param>
        public static QuestionForSurvey GetQuestionsForSurvey(long id)
        {
                var p = new DynamicParameters();
                p.Add(Id, id);
                return DataAccessDapper.SelectSingleObject<QuestionForSurvey>(true, Procedures.solranex_QuestionsForSurveySelect.ToString(), p);
        }

        /// <summary>
        /// Method to get All QuestionsForSurvey
        /// </summary>
        public static List<QuestionForSurvey> GetAllQuestionsForSurvey()
        {
                // No parameters are added, so the select-all procedure receives an empty parameter
                // set.
                var p = new DynamicParameters();
                return DataAccessDapper.SelectList<QuestionForSurvey>(true, Procedures.solranex_QuestionsForSurveySelectAll.ToString(), p);
        }
        /// <summary>
        /// Method to Search All QuestionsForSurvey
        /// </summary>
        public static List<SearchQuestionsForSurvey> SearchQuestionsForSurvey(SearchQuestionsForSurveyReq request)
        {
                // The request must not be null, because its four properties are read before any
                // database call. Start, length, sort column and sort direction are passed to the
                // search procedure unchanged, and this method does not check their ranges.
                var p = new DynamicParameters();
                p.Add("@DisplayLength", request.DisplayLength);
                p.Add("@DisplayStart", request.DisplayStart);
                p.Add("@SortCol", request.SortCol);
                p.Add("@SortDir", request.SortDir);
                return DataAccessDapper.SelectList<SearchQuestionsForSurvey>(true, Procedures.solranex_QuestionsForSurveySearch.ToString(), p);
        }
        /// <summary>
        /// Method for inserting new QuestionsForSurvey or updating the existing
        /// </summary>
        /// <param name="entity">Current QuestionsForSurvey entity</param>
        public static long SaveQuestionsForSurvey(QuestionForSurvey entity)
        {
            // Stays -1 for a null entity; otherwise the chosen procedure's scalar is converted to
            // a long.
            long returnVal = -1;
            if (entity != null)
            {
                // Id > 0 selects update. For example, Id = 7 sends @Id = 7 with the title and type
                // fields to the update procedure, while Id = 0 sends only those fields to insert.
                if (entity.Id > 0)
                {
                    var spParams=WrapeObjectUpdate(entity);
                    returnVal = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_QuestionsForSurveyUpdate.ToString(), spParams));
                }
                else
                {
                    var spParams=WrapeObjectInsert(entity);
                    returnVal = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_QuestionsForSurveyInsert.ToString(), spParams));
                }

            }

            return returnVal;
        }

        /// <summary>
        /// Sends Id plus both titles and the type. Null values in the entity reach the procedure as
        /// database nulls.
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(QuestionForSurvey objectModel)
        {
            var parameters = new DynamicParameters();
            parameters.Add(Id, objectModel.Id);
            parameters.Add(QuestionTitle, objectModel.QuestionTitle);
            parameters.Add(QuestionTitleAr, objectModel.QuestionTitleAr);
            parameters.Add(QuestionType, objectModel.QuestionType);
            return parameters;
        }
        /// <summary>
        /// Same fields as the update set minus Id, because insert runs only when Id is not
        /// positive.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(QuestionForSurvey objectModel)
        {
            var parameters = new DynamicParameters();
            parameters.Add(QuestionTitle, objectModel.QuestionTitle);
            parameters.Add(QuestionTitleAr, objectModel.QuestionTitleAr);
            parameters.Add(QuestionType, objectModel.QuestionType);
            return parameters;
        }
    }
    #endregion
}
