-- Procedures of SOLRANEX.DBHelper.CommunicationLogDBHelper.

-- By id, or (id NULL) the logs of a terminal (its TerminalId) at a request time.
CREATE OR REPLACE FUNCTION solranex_CommunicationLogSelect(id bigint DEFAULT NULL, terminalid numeric DEFAULT NULL,
    requestdatetime varchar DEFAULT NULL)
RETURNS SETOF CommunicationLog AS $$
    SELECT c.* FROM CommunicationLog c
    WHERE (solranex_CommunicationLogSelect.id IS NOT NULL AND c.Id = solranex_CommunicationLogSelect.id)
       OR (solranex_CommunicationLogSelect.id IS NULL AND c.RequestDateTime = solranex_CommunicationLogSelect.requestdatetime
           AND c.TerminalNodeId IN (SELECT t.NodeId FROM Terminal t WHERE t.TerminalId = solranex_CommunicationLogSelect.terminalid))
    ORDER BY c.Id
$$ LANGUAGE sql;

-- True when a request of the terminal (its TerminalId) with the same local date-time was logged before: a replay.
CREATE OR REPLACE FUNCTION solranex_CheckRequestReplay(terminalid numeric DEFAULT NULL, requestdatetime varchar DEFAULT NULL)
RETURNS boolean AS $$
    SELECT EXISTS (
        SELECT 1 FROM CommunicationLog c JOIN Terminal t ON t.NodeId = c.TerminalNodeId
        WHERE t.TerminalId = solranex_CheckRequestReplay.terminalid
          AND c.RequestDateTime = solranex_CheckRequestReplay.requestdatetime)
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_CommunicationLogInsert(transactionlogid bigint DEFAULT NULL, messagetypeid int DEFAULT NULL,
    messageformatid int DEFAULT NULL, batchid int DEFAULT NULL, insertiondate timestamp DEFAULT NULL,
    lastupdatedate timestamp DEFAULT NULL, requestdatetime varchar DEFAULT NULL, servicename varchar DEFAULT NULL,
    merchantrefid int DEFAULT NULL, terminalnodeid int DEFAULT NULL, fileindex int DEFAULT NULL, fileprefix varchar DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO CommunicationLog (TransactionLogId, MessageTypeId, MessageFormatId, BatchId, InsertionDate, LastUpdateDate,
        RequestDateTime, ServiceName, MerchantRefId, TerminalNodeId, FileIndex, FilePrefix)
    VALUES (transactionlogid, messagetypeid, messageformatid, batchid, coalesce(insertiondate, now()), lastupdatedate,
        requestdatetime, servicename, merchantrefid, terminalnodeid, fileindex, fileprefix)
    RETURNING Id
$$ LANGUAGE sql;

-- A later part of the same exchange: what it carries replaces the stored value, what it leaves out is kept.
CREATE OR REPLACE FUNCTION solranex_CommunicationLogUpdate(id bigint DEFAULT NULL, transactionlogid bigint DEFAULT NULL,
    messagetypeid int DEFAULT NULL, messageformatid int DEFAULT NULL, batchid int DEFAULT NULL, insertiondate timestamp DEFAULT NULL,
    lastupdatedate timestamp DEFAULT NULL, requestdatetime varchar DEFAULT NULL, servicename varchar DEFAULT NULL,
    merchantrefid int DEFAULT NULL, terminalnodeid int DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE CommunicationLog c
    SET TransactionLogId = coalesce(nullif(solranex_CommunicationLogUpdate.transactionlogid, 0), c.TransactionLogId),
        MessageTypeId = coalesce(nullif(solranex_CommunicationLogUpdate.messagetypeid, 0), c.MessageTypeId),
        MessageFormatId = coalesce(nullif(solranex_CommunicationLogUpdate.messageformatid, 0), c.MessageFormatId),
        BatchId = coalesce(nullif(solranex_CommunicationLogUpdate.batchid, 0), c.BatchId),
        InsertionDate = coalesce(solranex_CommunicationLogUpdate.insertiondate, c.InsertionDate),
        LastUpdateDate = coalesce(solranex_CommunicationLogUpdate.lastupdatedate, now()),
        RequestDateTime = coalesce(solranex_CommunicationLogUpdate.requestdatetime, c.RequestDateTime),
        ServiceName = coalesce(solranex_CommunicationLogUpdate.servicename, c.ServiceName),
        MerchantRefId = coalesce(nullif(solranex_CommunicationLogUpdate.merchantrefid, 0), c.MerchantRefId),
        TerminalNodeId = coalesce(nullif(solranex_CommunicationLogUpdate.terminalnodeid, 0), c.TerminalNodeId)
    WHERE c.Id = solranex_CommunicationLogUpdate.id
    RETURNING c.Id
$$ LANGUAGE sql;

-- The communication log page (Log/CommunicationLogSearchPWMS): the exchanges between the dates, of a terminal (its
-- TerminalId) or merchant (its MerchantId), newest first, with what locates their content in the log files.
CREATE OR REPLACE FUNCTION solranex_CommunicationLogSearchPWMS(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, datefrom timestamp DEFAULT NULL, dateto timestamp DEFAULT NULL,
    terminalid varchar DEFAULT NULL, merchantid varchar DEFAULT NULL)
RETURNS TABLE (Id bigint, TransactionLogId bigint, InsertionDate timestamp, ServiceName varchar, TerminalID varchar,
    MerchantID varchar, FileIndex int, FilePrefix varchar, TotalCount int) AS $$
    SELECT c.Id, c.TransactionLogId, c.InsertionDate, c.ServiceName, t.TerminalId::varchar, m.MerchantId::varchar,
        c.FileIndex, c.FilePrefix, (count(*) OVER ())::int
    FROM CommunicationLog c LEFT JOIN Terminal t ON t.NodeId = c.TerminalNodeId
        LEFT JOIN Merchant m ON m.MerchantRefId = c.MerchantRefId
    WHERE (solranex_CommunicationLogSearchPWMS.datefrom IS NULL OR c.InsertionDate >= solranex_CommunicationLogSearchPWMS.datefrom)
      AND (solranex_CommunicationLogSearchPWMS.dateto IS NULL OR c.InsertionDate <= solranex_CommunicationLogSearchPWMS.dateto)
      AND (nullif(solranex_CommunicationLogSearchPWMS.terminalid, '') IS NULL OR t.TerminalId::varchar = solranex_CommunicationLogSearchPWMS.terminalid)
      AND (nullif(solranex_CommunicationLogSearchPWMS.merchantid, '') IS NULL OR m.MerchantId::varchar = solranex_CommunicationLogSearchPWMS.merchantid)
    ORDER BY c.Id DESC
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;
