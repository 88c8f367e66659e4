/*
 * Reads, deletes and saves survey answer options through stored procedures called via
 * DataAccessDapper with Dapper parameter sets. Listing is keyed by the owning question's id, and
 * deletion by the answer's own Id. SaveQuestionsAnswerForSurvey chooses update or insert from the
 * entity's Id and builds the matching parameter set with one of the two private wrappers. Reads
 * pass true as the first argument and writes pass false.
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
    #region QuestionsAnswerForSurveyDBHelper Helper
    public class QuestionsAnswerForSurveyDBHelper
    {
        /// <summary>
        /// Stored-procedure parameter names reused by every method here. Renaming one requires the
        /// same change in the procedures.
        /// </summary>
        static string Id = "@Id";
        static string QuestionsForSurveyId = "@QuestionsForSurveyId";
        static string QuestionAnswer = "@QuestionAnswer";
        static string QuestionAnswerAR = "@QuestionAnswerAR";


        /// <summary>
        /// Method to get the QuestionsAnswerForSurvey of one QuestionsForSurvey
        /// </summary>
        public static List<QuestionsAnswerForSurvey> GetQuestionsAnswerForSurveyByQuestionsForSurveyId(long questionsForSurveyId)
        {
                var p = new DynamicParameters();
                p.Add(QuestionsForSurveyId, questionsForSurveyId);
                return DataAccessDapper.SelectList<QuestionsAnswerForSurvey>(true, Procedures.solranex_QuestionsAnswerForSurveySelectByQuestionsForSurveyId.ToString(), p);
        }

        /// <summary>
        /// Method to Delete QuestionsAnswerForSurvey
        /// </summary>
        public static bool DeleteQuestionsAnswerForSurvey(long id)
        {
                var p = new DynamicParameters();
                p.Add(Id, id);
                // Returns DataAccessDapper's bool result for the delete as given; this method adds
                // no check of its own.
                return DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_QuestionsAnswerForSurveyDelete.ToString(), p);
        }


        /// <summary>
        /// Method for inserting new QuestionsAnswerForSurvey or updating the existing
        /// </summary>
        /// <param name="entity">Current QuestionsAnswerForSurvey entity</param>
        public static long SaveQuestionsAnswerForSurvey(QuestionsAnswerForSurvey entity)
        {
            // Stays -1 when entity is null; otherwise it is replaced by the scalar the insert or
            // update procedure returns.
            long returnVal = -1;
            if (entity != null)
            {
                // A positive Id marks an existing row. Id 0, as on a new object, or any negative
                // Id takes the insert branch. For example, Id = 0 calls the insert procedure and
                // Id = 12 calls the update procedure.
                if (entity.Id > 0)
                {
                    var spParams=WrapeObjectUpdate(entity);
                    returnVal = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_QuestionsAnswerForSurveyUpdate.ToString(), spParams));
                }
                else
                {
                    var spParams=WrapeObjectInsert(entity);
                    returnVal = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_QuestionsAnswerForSurveyInsert.ToString(), spParams));
                }

            }

            return returnVal;
        }
        /// <summary>
        /// Sends Id first so the update procedure can locate the row, then the owning question id
        /// and both answer texts.
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(QuestionsAnswerForSurvey objectModel)
        {
            var parameters = new DynamicParameters();
            parameters.Add(Id, objectModel.Id);
            parameters.Add(QuestionsForSurveyId, objectModel.QuestionsForSurveyId);
            parameters.Add(QuestionAnswer, objectModel.QuestionAnswer);
            parameters.Add(QuestionAnswerAR, objectModel.QuestionAnswerAR);
            return parameters;
        }
        /// <summary>
        /// Omits Id, since this path is taken only when Id is not positive. It sends only the
        /// owning question id and both answer texts.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(QuestionsAnswerForSurvey objectModel)
        {
            var parameters = new DynamicParameters();
            parameters.Add(QuestionsForSurveyId, objectModel.QuestionsForSurveyId);
            parameters.Add(QuestionAnswer, objectModel.QuestionAnswer);
            parameters.Add(QuestionAnswerAR, objectModel.QuestionAnswerAR);
            return parameters;
        }
    }
    #endregion
}
