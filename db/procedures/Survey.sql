-- Procedures of SurveyDBHelper, QuestionsForSurveyDBHelper, QuestionsAnswerForSurveyDBHelper and SurveyQuestionsDBHelper
-- (issue 25): surveys, the questions they may hold with their answers, and each survey's questions in order.

CREATE OR REPLACE FUNCTION solranex_SurveySearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, datefrom timestamp DEFAULT NULL, dateto timestamp DEFAULT NULL,
    ticketno bigint DEFAULT NULL)
RETURNS TABLE (Id int, Title varchar, CreateDate timestamp, TotalCount int) AS $$
    SELECT s.Id, s.Title, s.CreateDate, (count(*) OVER ())::int
    FROM Survey s
    WHERE (solranex_SurveySearch.datefrom IS NULL OR s.CreateDate >= solranex_SurveySearch.datefrom)
      AND (solranex_SurveySearch.dateto IS NULL OR s.CreateDate <= solranex_SurveySearch.dateto)
      AND (coalesce(solranex_SurveySearch.ticketno, 0) = 0 OR s.Id = solranex_SurveySearch.ticketno)
    ORDER BY s.Id DESC
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_SurveySelect(id int DEFAULT NULL)
RETURNS SETOF Survey AS $$
    SELECT * FROM Survey s WHERE s.Id = solranex_SurveySelect.id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_SurveyInsert(title varchar DEFAULT NULL, createdate timestamp DEFAULT NULL)
RETURNS int AS $$
    INSERT INTO Survey (Title, CreateDate) VALUES (title, coalesce(createdate, now())) RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_SurveyUpdate(id int DEFAULT NULL, title varchar DEFAULT NULL)
RETURNS int AS $$
    UPDATE Survey s SET Title = solranex_SurveyUpdate.title WHERE s.Id = solranex_SurveyUpdate.id RETURNING s.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_QuestionsForSurveySearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL)
RETURNS TABLE (Id bigint, QuestionTitle varchar, QuestionTitleAr varchar, QuestionType int, TotalCount int) AS $$
    SELECT q.Id, q.QuestionTitle, q.QuestionTitleAr, q.QuestionType, (count(*) OVER ())::int
    FROM QuestionsForSurvey q
    ORDER BY q.Id DESC
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_QuestionsForSurveySelect(id bigint DEFAULT NULL)
RETURNS SETOF QuestionsForSurvey AS $$
    SELECT * FROM QuestionsForSurvey q WHERE q.Id = solranex_QuestionsForSurveySelect.id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_QuestionsForSurveySelectAll()
RETURNS SETOF QuestionsForSurvey AS $$
    SELECT * FROM QuestionsForSurvey q ORDER BY q.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_QuestionsForSurveyInsert(questiontitle varchar DEFAULT NULL,
    questiontitlear varchar DEFAULT NULL, questiontype int DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO QuestionsForSurvey (QuestionTitle, QuestionTitleAr, QuestionType)
    VALUES (questiontitle, questiontitlear, coalesce(questiontype, 0)) RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_QuestionsForSurveyUpdate(id bigint DEFAULT NULL, questiontitle varchar DEFAULT NULL,
    questiontitlear varchar DEFAULT NULL, questiontype int DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE QuestionsForSurvey q
    SET QuestionTitle = solranex_QuestionsForSurveyUpdate.questiontitle, QuestionTitleAr = solranex_QuestionsForSurveyUpdate.questiontitlear,
        QuestionType = coalesce(solranex_QuestionsForSurveyUpdate.questiontype, 0)
    WHERE q.Id = solranex_QuestionsForSurveyUpdate.id RETURNING q.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_QuestionsAnswerForSurveySelectByQuestionsForSurveyId(questionsforsurveyid bigint DEFAULT NULL)
RETURNS SETOF QuestionsAnswerForSurvey AS $$
    SELECT * FROM QuestionsAnswerForSurvey a
    WHERE a.QuestionsForSurveyId = solranex_QuestionsAnswerForSurveySelectByQuestionsForSurveyId.questionsforsurveyid ORDER BY a.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_QuestionsAnswerForSurveyInsert(questionsforsurveyid bigint DEFAULT NULL,
    questionanswer varchar DEFAULT NULL, questionanswerar varchar DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO QuestionsAnswerForSurvey (QuestionsForSurveyId, QuestionAnswer, QuestionAnswerAR)
    VALUES (questionsforsurveyid, questionanswer, questionanswerar) RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_QuestionsAnswerForSurveyUpdate(id bigint DEFAULT NULL, questionsforsurveyid bigint DEFAULT NULL,
    questionanswer varchar DEFAULT NULL, questionanswerar varchar DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE QuestionsAnswerForSurvey a
    SET QuestionsForSurveyId = solranex_QuestionsAnswerForSurveyUpdate.questionsforsurveyid,
        QuestionAnswer = solranex_QuestionsAnswerForSurveyUpdate.questionanswer, QuestionAnswerAR = solranex_QuestionsAnswerForSurveyUpdate.questionanswerar
    WHERE a.Id = solranex_QuestionsAnswerForSurveyUpdate.id RETURNING a.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_QuestionsAnswerForSurveyDelete(id bigint DEFAULT NULL)
RETURNS SETOF bigint AS $$
    DELETE FROM QuestionsAnswerForSurvey a WHERE a.Id = solranex_QuestionsAnswerForSurveyDelete.id RETURNING a.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_SurveyQuestionsSelectAll(surveyid bigint DEFAULT NULL)
RETURNS SETOF SurveyQuestions AS $$
    SELECT * FROM SurveyQuestions q
    WHERE solranex_SurveyQuestionsSelectAll.surveyid IS NULL OR q.SurveyId = solranex_SurveyQuestionsSelectAll.surveyid
    ORDER BY q.SurveyId, q.QuestionOrder
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_SurveyQuestionsInsert(surveyid int DEFAULT NULL, questionid bigint DEFAULT NULL,
    questionorder int DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO SurveyQuestions (SurveyId, QuestionId, QuestionOrder) VALUES (surveyid, questionid, questionorder) RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_SurveyQuestionsDeleteBySurveyId(surveyid int DEFAULT NULL)
RETURNS SETOF bigint AS $$
    DELETE FROM SurveyQuestions q WHERE q.SurveyId = solranex_SurveyQuestionsDeleteBySurveyId.surveyid RETURNING q.Id
$$ LANGUAGE sql;
