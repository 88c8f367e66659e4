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
