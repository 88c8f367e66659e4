-- Procedures of ExceptionLogDBHelper and SystemEventLogDBHelper: the rows that index the log files.

CREATE OR REPLACE FUNCTION solranex_ExceptionLogInsert(data text DEFAULT NULL, communicationlogid bigint DEFAULT NULL,
    datetime timestamp DEFAULT NULL, fileindex int DEFAULT NULL, fileprefix varchar DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO ExceptionLog (Data, CommunicationLogId, DateTime, FileIndex, FilePrefix)
    VALUES (data, communicationlogid, coalesce(datetime, now()), fileindex, fileprefix)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_SystemEventLogInsert(datetime timestamp DEFAULT NULL, eventdata text DEFAULT NULL,
    eventtype int DEFAULT NULL, eventsubtype int DEFAULT NULL, parenteventlogid int DEFAULT NULL, fileindex int DEFAULT NULL)
RETURNS int AS $$
    INSERT INTO SystemEventLog (DateTime, EventData, EventType, EventSubType, ParentEventLogId, FileIndex)
    VALUES (coalesce(datetime, now()), eventdata, coalesce(eventtype, 0), eventsubtype, parenteventlogid, fileindex)
    RETURNING ID
$$ LANGUAGE sql;

-- The system events kept in the table (SearchSystemEventLog; their data is in the log files), newest first.
CREATE OR REPLACE FUNCTION solranex_SystemLogSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, datetimefrom timestamp DEFAULT NULL,
    datetimeto timestamp DEFAULT NULL, eventtype int DEFAULT NULL, eventsubtype int DEFAULT NULL)
RETURNS TABLE (ID int, DateTime timestamp, EventData text, EventType int, ParentEventLogId int, EventSubType int,
    FileIndex int, TotalCount int) AS $$
    SELECT l.ID, l.DateTime, l.EventData, l.EventType, l.ParentEventLogId, l.EventSubType, l.FileIndex, (count(*) OVER ())::int
    FROM SystemEventLog l
    WHERE ($5 IS NULL OR l.DateTime >= $5) AND ($6 IS NULL OR l.DateTime <= $6)
      AND (coalesce($7, 0) = 0 OR l.EventType = $7) AND (coalesce($8, 0) = 0 OR l.EventSubType = $8)
    ORDER BY l.ID DESC
    OFFSET greatest($2, 0) LIMIT CASE WHEN $1 > 0 THEN $1 END
$$ LANGUAGE sql;

-- The audit log: an action (data: the JSON of TransformOperationBase.SaveAuditLogData, ActionDate, ActionName,
-- ActionValue, ActionType, OperationType, BankId, IsSucceeded, OldDataUpdateSerialized) joins the session of its user
-- (the Audits row of the same session id and user), made on its first action. Answers the session's AuditId.
CREATE OR REPLACE FUNCTION solranex_AuditsInsert(sessionid varchar DEFAULT NULL, ipaddress varchar DEFAULT NULL,
    username varchar DEFAULT NULL, data text DEFAULT NULL, userid int DEFAULT NULL)
RETURNS int AS $$
DECLARE
    session int;
    action json := coalesce(data, '{}')::json;
BEGIN
    SELECT a.AuditId INTO session FROM Audits a
    WHERE a.SessionId IS NOT DISTINCT FROM solranex_AuditsInsert.sessionid AND a.UserId IS NOT DISTINCT FROM solranex_AuditsInsert.userid
    ORDER BY a.AuditId DESC LIMIT 1;
    IF session IS NULL THEN
        INSERT INTO Audits (SessionId, IPAddress, UserName, UserId) VALUES (sessionid, ipaddress, username, userid)
        RETURNING AuditId INTO session;
    END IF;
    INSERT INTO AuditActionLog (AuditId, ActionDate, ActionName, ActionValue, ActionType, OperationType, BankId, IsSucceeded,
        IPAddress, OldDataUpdateSerialized)
    VALUES (session, coalesce((action->>'ActionDate')::timestamp, now()), action->>'ActionName', action->>'ActionValue',
        (action->>'ActionType')::int, (action->>'OperationType')::int, (action->>'BankId')::bigint,
        (action->>'IsSucceeded')::boolean, ipaddress, action->>'OldDataUpdateSerialized');
    RETURN session;
END
$$ LANGUAGE plpgsql;

-- The actions of the audit log with their session's user, the bank they touched or their user's.
CREATE OR REPLACE VIEW AuditActionView AS
    SELECT l.*, a.SessionId, a.UserName, a.UserId, coalesce(l.BankId, p.BankId) AS ActionBankId
    FROM AuditActionLog l JOIN Audits a ON a.AuditId = l.AuditId LEFT JOIN UserProfile p ON p.UserId = a.UserId;

-- The sessions with actions between the dates, of a user name, touching a bank (0: all).
CREATE OR REPLACE FUNCTION solranex_AuditsSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, username varchar DEFAULT NULL, bankid bigint DEFAULT NULL,
    startdate timestamp DEFAULT NULL, enddate timestamp DEFAULT NULL, requestfromusertype varchar DEFAULT NULL)
RETURNS TABLE (SessionId varchar, UserName varchar, MinActionDate timestamp, MaxActionDate timestamp, TotalCount int) AS $$
    SELECT s.SessionId, s.UserName, s.MinActionDate, s.MaxActionDate, (count(*) OVER ())::int
    FROM (SELECT v.AuditId, v.SessionId, v.UserName, min(v.ActionDate) AS MinActionDate, max(v.ActionDate) AS MaxActionDate
          FROM AuditActionView v
          WHERE (nullif(solranex_AuditsSearch.username, '') IS NULL OR lower(v.UserName) = lower(solranex_AuditsSearch.username))
            AND (coalesce(solranex_AuditsSearch.bankid, 0) = 0 OR v.ActionBankId = solranex_AuditsSearch.bankid)
            AND (solranex_AuditsSearch.startdate IS NULL OR v.ActionDate >= solranex_AuditsSearch.startdate)
            AND (solranex_AuditsSearch.enddate IS NULL OR v.ActionDate <= solranex_AuditsSearch.enddate)
          GROUP BY v.AuditId, v.SessionId, v.UserName) s
    ORDER BY
        CASE WHEN lower(sortcol) = 'username' AND lower(sortdir) = 'desc' THEN s.UserName END DESC,
        CASE WHEN lower(sortcol) = 'username' AND lower(coalesce(sortdir, 'asc')) <> 'desc' THEN s.UserName END ASC,
        s.MaxActionDate DESC
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

-- The actions of a session (of a user name, between the dates), or the one action auditlogid; of a bank (0: all).
CREATE OR REPLACE FUNCTION solranex_AuditsActionLogBySessionId(sessionid varchar DEFAULT NULL,
    requestfromusertype varchar DEFAULT NULL, auditlogid int DEFAULT 0, bankid bigint DEFAULT 0,
    datefrom timestamp DEFAULT NULL, dateto timestamp DEFAULT NULL, username varchar DEFAULT NULL)
RETURNS TABLE (Id int, AuditId int, ActionDate timestamp, ActionName varchar, ActionValue text,
    OldDataUpdateSerialized text, ActionType int, OperationType int, BankId bigint) AS $$
    SELECT v.Id, v.AuditId, v.ActionDate, v.ActionName, v.ActionValue, v.OldDataUpdateSerialized, v.ActionType,
        v.OperationType, v.ActionBankId
    FROM AuditActionView v
    WHERE v.SessionId IS NOT DISTINCT FROM solranex_AuditsActionLogBySessionId.sessionid
      AND (coalesce(solranex_AuditsActionLogBySessionId.auditlogid, 0) = 0 OR v.Id = solranex_AuditsActionLogBySessionId.auditlogid)
      AND (coalesce(solranex_AuditsActionLogBySessionId.bankid, 0) = 0 OR v.ActionBankId = solranex_AuditsActionLogBySessionId.bankid)
      AND (solranex_AuditsActionLogBySessionId.datefrom IS NULL OR v.ActionDate >= solranex_AuditsActionLogBySessionId.datefrom)
      AND (solranex_AuditsActionLogBySessionId.dateto IS NULL OR v.ActionDate <= solranex_AuditsActionLogBySessionId.dateto)
      AND (nullif(solranex_AuditsActionLogBySessionId.username, '') IS NULL
           OR lower(v.UserName) = lower(solranex_AuditsActionLogBySessionId.username))
    ORDER BY v.ActionDate, v.Id
$$ LANGUAGE sql;

-- Every action of the audit log with its details, filtered as the audit details page asks: the lists are
-- comma-separated numbers, destination the id the action was on (its value), the maker the acting user.
CREATE OR REPLACE FUNCTION solranex_AuditDetailsLogSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, username varchar DEFAULT NULL, bankid bigint DEFAULT NULL,
    startdate timestamp DEFAULT NULL, enddate timestamp DEFAULT NULL, ipaddress varchar DEFAULT NULL,
    actiontypelist varchar DEFAULT NULL, operationtypelist varchar DEFAULT NULL, destination varchar DEFAULT NULL,
    approvalmakerid int DEFAULT 0, auditlogid int DEFAULT 0, sessionauditid int DEFAULT 0)
RETURNS TABLE (AuditLogId int, AuditId int, ActionDate timestamp, UserName varchar, IPAddress varchar, ActionName varchar,
    ActionValue text, ActionType int, OperationType int, BankId bigint, OldDataUpdateSerialized text, TotalCount int) AS $$
    SELECT v.Id, v.AuditId, v.ActionDate, v.UserName, v.IPAddress, v.ActionName, v.ActionValue, v.ActionType,
        v.OperationType, v.ActionBankId, v.OldDataUpdateSerialized, (count(*) OVER ())::int
    FROM AuditActionView v
    WHERE (nullif(solranex_AuditDetailsLogSearch.username, '') IS NULL OR v.UserName ILIKE '%' || solranex_AuditDetailsLogSearch.username || '%')
      AND (coalesce(solranex_AuditDetailsLogSearch.bankid, 0) = 0 OR v.ActionBankId = solranex_AuditDetailsLogSearch.bankid)
      AND (solranex_AuditDetailsLogSearch.startdate IS NULL OR v.ActionDate >= solranex_AuditDetailsLogSearch.startdate)
      AND (solranex_AuditDetailsLogSearch.enddate IS NULL OR v.ActionDate <= solranex_AuditDetailsLogSearch.enddate)
      AND (nullif(solranex_AuditDetailsLogSearch.ipaddress, '') IS NULL OR v.IPAddress = solranex_AuditDetailsLogSearch.ipaddress)
      AND (nullif(solranex_AuditDetailsLogSearch.actiontypelist, '') IS NULL
           OR v.ActionType = ANY (string_to_array(solranex_AuditDetailsLogSearch.actiontypelist, ',')::int[]))
      AND (nullif(solranex_AuditDetailsLogSearch.operationtypelist, '') IS NULL
           OR v.OperationType = ANY (string_to_array(solranex_AuditDetailsLogSearch.operationtypelist, ',')::int[]))
      AND (nullif(solranex_AuditDetailsLogSearch.destination, '') IS NULL OR v.ActionValue = solranex_AuditDetailsLogSearch.destination)
      AND (coalesce(solranex_AuditDetailsLogSearch.approvalmakerid, 0) = 0 OR v.UserId = solranex_AuditDetailsLogSearch.approvalmakerid)
      AND (coalesce(solranex_AuditDetailsLogSearch.auditlogid, 0) = 0 OR v.Id = solranex_AuditDetailsLogSearch.auditlogid)
      AND (coalesce(solranex_AuditDetailsLogSearch.sessionauditid, 0) = 0 OR v.AuditId = solranex_AuditDetailsLogSearch.sessionauditid)
    ORDER BY
        CASE WHEN lower(sortcol) = 'username' AND lower(sortdir) = 'desc' THEN v.UserName END DESC,
        CASE WHEN lower(sortcol) = 'username' AND lower(coalesce(sortdir, 'asc')) <> 'desc' THEN v.UserName END ASC,
        v.ActionDate DESC, v.Id DESC
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

-- Exception logs by id (id NULL: all), of a communication log, and searched by date and ticket (its id). The PWMS
-- search keeps those raised while serving a terminal's or host's exchange (with a communication log).
CREATE OR REPLACE FUNCTION solranex_ExceptionLogSelect(id bigint DEFAULT NULL)
RETURNS SETOF ExceptionLog AS $$
    SELECT * FROM ExceptionLog e WHERE solranex_ExceptionLogSelect.id IS NULL OR e.Id = solranex_ExceptionLogSelect.id ORDER BY e.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ExceptionLogSelectByCommunicationLog(logid bigint DEFAULT NULL)
RETURNS SETOF ExceptionLog AS $$
    SELECT * FROM ExceptionLog e WHERE e.CommunicationLogId = solranex_ExceptionLogSelectByCommunicationLog.logid ORDER BY e.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ExceptionLogSearchAll(displaylength int, displaystart int, datefrom timestamp,
    dateto timestamp, ticketno bigint, communicationonly boolean)
RETURNS TABLE (Id bigint, Data text, CommunicationLogId bigint, DateTime timestamp, FileIndex int, FilePrefix varchar,
    TotalCount int) AS $$
    SELECT e.Id, e.Data, e.CommunicationLogId, e.DateTime, e.FileIndex, e.FilePrefix, (count(*) OVER ())::int
    FROM ExceptionLog e
    WHERE (coalesce(ticketno, 0) = 0 OR e.Id = ticketno)
      AND (coalesce(ticketno, 0) <> 0 OR ((datefrom IS NULL OR e.DateTime >= datefrom) AND (dateto IS NULL OR e.DateTime <= dateto)))
      AND (NOT communicationonly OR e.CommunicationLogId IS NOT NULL)
    ORDER BY e.Id DESC
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ExceptionLogSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, datefrom timestamp DEFAULT NULL, dateto timestamp DEFAULT NULL,
    ticketno bigint DEFAULT NULL, totalcountparam int DEFAULT 0)
RETURNS TABLE (Id bigint, Data text, CommunicationLogId bigint, DateTime timestamp, FileIndex int, FilePrefix varchar,
    TotalCount int) AS $$
    SELECT * FROM solranex_ExceptionLogSearchAll(displaylength, displaystart, datefrom, dateto, ticketno, false)
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ExceptionLogSearchPWMS(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, datefrom timestamp DEFAULT NULL, dateto timestamp DEFAULT NULL,
    ticketno bigint DEFAULT NULL, totalcountparam int DEFAULT 0)
RETURNS TABLE (Id bigint, Data text, CommunicationLogId bigint, DateTime timestamp, FileIndex int, FilePrefix varchar,
    TotalCount int) AS $$
    SELECT * FROM solranex_ExceptionLogSearchAll(displaylength, displaystart, datefrom, dateto, ticketno, true)
$$ LANGUAGE sql;

-- Procedures of SmsLogDBHelper (issue 23): an SMS as handed to its gateway, then the gateway's answer.
CREATE OR REPLACE FUNCTION solranex_SMSLogInsert(tomobilenumber varchar DEFAULT NULL, sms text DEFAULT NULL,
    datetime timestamp DEFAULT NULL, status varchar DEFAULT NULL, api varchar DEFAULT NULL, bankid bigint DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO SMSLog (ToMobileNumber, SMS, DateTime, Status, API, BankId)
    VALUES (tomobilenumber, sms, coalesce(datetime, now()), status, api, bankid)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_SMSLogUpdate(id bigint DEFAULT NULL, tomobilenumber varchar DEFAULT NULL,
    sms text DEFAULT NULL, datetime timestamp DEFAULT NULL, status varchar DEFAULT NULL, api varchar DEFAULT NULL,
    bankid bigint DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE SMSLog l SET ToMobileNumber = u.tomobilenumber, SMS = u.sms, DateTime = coalesce(u.datetime, l.DateTime),
        Status = u.status, API = u.api, BankId = u.bankid
    FROM (SELECT solranex_SMSLogUpdate.tomobilenumber, solranex_SMSLogUpdate.sms, solranex_SMSLogUpdate.datetime,
                 solranex_SMSLogUpdate.status, solranex_SMSLogUpdate.api, solranex_SMSLogUpdate.bankid) u
    WHERE l.Id = solranex_SMSLogUpdate.id
    RETURNING l.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_SMSLogSelect(id bigint DEFAULT NULL)
RETURNS SETOF SMSLog AS $$
    SELECT * FROM SMSLog l WHERE l.Id = solranex_SMSLogSelect.id
$$ LANGUAGE sql;
