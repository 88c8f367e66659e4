/*
 * Maintains the links between surveys and questions, each with an order, through stored procedures
 * called via DataAccessDapper. Links can be listed for a survey, deleted one at a time or all at
 * once for a survey, and saved. SaveSurveyQuestions routes a positive Id to update and anything
 * else to insert. Update and insert send different fields, so through this class a link's survey
 * and question are set only when it is first inserted.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Common.DbPropertyLayer;
using Common.Exceptions;
using SOLRANEX.Data;
using Dapper;
using Common.Constants;
#endregion
namespace SOLRANEX.DBHelper
{
    #region SurveyQuestions Helper
    public class SurveyQuestionsDBHelper
    {
        static string Id = "@Id";
        static string SurveyId = "@SurveyId";
        static string QuestionId = "@QuestionId";
        static string QuestionOrder = "@QuestionOrder";

        /// <summary>
        /// Method to get All SurveyQuestions
        /// </summary>
        public static List<SurveyQuestion> GetAllSurveyQuestions(long? SurveyId)
        {
                var p = new DynamicParameters();
                // The literal is used because the method's SurveyId parameter hides the static
                // SurveyId field inside this method. A null survey id is sent as a database null.
                p.Add("@SurveyId", SurveyId);
                return DataAccessDapper.SelectList<SurveyQuestion>(true, Procedures.solranex_SurveyQuestionsSelectAll.ToString(), p);
        }


        /// <summary>
        /// Method to Delete SurveyQuestions
        /// </summary>
        public static bool DeleteSurveyQuestions(long id)
        {
                var p = new DynamicParameters();
                p.Add(Id, id);
                return DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_SurveyQuestionsDelete.ToString(), p);
        }

        /// <summary>
        /// Method to Delete SurveyQuestions By SurveyId
        /// </summary>
        public static bool DeleteSurveyQuestionsBySurveyId(int surveyId)
        {
                // Removes rows by survey rather than by row Id. The int argument is sent under the
                // shared @SurveyId name.
                var p = new DynamicParameters();
                p.Add(SurveyId, surveyId);
                return DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_SurveyQuestionsDeleteBySurveyId.ToString(), p);
        }

        /// <summary>
        /// Method for inserting new SurveyQuestions or updating the existing
        /// </summary>
        /// <param name="entity">Current SurveyQuestions entity</param>
        public static long SaveSurveyQuestions(SurveyQuestion entity)
        {
            // Stays -1 for a null entity; otherwise the scalar from the chosen procedure is
            // returned.
            long returnVal = -1;
            if (entity != null)
            {
                // For example, Id = 4 goes to the update procedure, while Id = 0 goes to insert
                // with survey, question and order.
                if (entity.Id > 0)
                {
                    var spParams=WrapeObjectUpdate(entity);
                    returnVal = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_SurveyQuestionsUpdate.ToString(), spParams));
                }
                else
                {
                    var spParams=WrapeObjectInsert(entity);
                    returnVal = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_SurveyQuestionsInsert.ToString(), spParams));
                }

            }

            return returnVal;
        }


        /// <summary>
        /// Only Id and QuestionOrder are sent, so an update can reorder a link but cannot move it
        /// to another survey or question.
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(SurveyQuestion objectModel)
        {
            var parameters = new DynamicParameters();
            parameters.Add(Id, objectModel.Id);
            parameters.Add(QuestionOrder, objectModel.QuestionOrder);
            return parameters;
        }

        private static DynamicParameters WrapeObjectInsert(SurveyQuestion objectModel)
        {
            var parameters = new DynamicParameters();
            parameters.Add(SurveyId, objectModel.SurveyId);
            parameters.Add(QuestionId, objectModel.QuestionId);
            parameters.Add(QuestionOrder, objectModel.QuestionOrder);
            return parameters;
        }
    }
    #endregion
}
