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
