-- Procedures of the approval pipelines of issue 21 (SOLRANEX.DBHelper: ApprovalPipelineDBHelper,
-- ApprovalPipelineErrorsDBHelper, BulkApprovalMasterDBHelper, BulkApprovalDetailsDBHelper, BulkActionsDBHelper) and the
-- searches of the approval batches of settlement (ApprovalBatchDBHelper, ApprovalBatchDetailDBHelper; issue 19 writes
-- their batches). A pipeline holds a maker's request (SerializedRequest) of an operation (OperationType:
-- PipelineOperations) waiting (Status 0 UnChecked, 4 Error: also a pipeline a bulk approval is saving) for a checker to
-- approve (1) or reject (2) it. A table-valued parameter of ids (dbo.MerchantIDList) comes as an array.

CREATE OR REPLACE FUNCTION solranex_ApprovalPipelineInsert(makerid int DEFAULT NULL, checkerid int DEFAULT NULL,
    creationdate timestamp DEFAULT NULL, checkingdate timestamp DEFAULT NULL, bankid bigint DEFAULT NULL,
    actiontype int DEFAULT NULL, status int DEFAULT 0, operationtype int DEFAULT NULL, rejectreason varchar DEFAULT NULL,
    serializedrequest text DEFAULT NULL, olddataupdateserialized text DEFAULT NULL, parentid bigint DEFAULT NULL,
    magicfield varchar DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO ApprovalPipeline (MakerId, CheckerId, CreationDate, CheckingDate, BankId, ActionType, Status, OperationType,
        RejectReason, SerializedRequest, OldDataUpdateSerialized, ParentId, MagicField)
    VALUES (makerid, checkerid, coalesce(creationdate, now()), checkingdate, nullif(bankid, 0), actiontype,
        coalesce(status, 0), operationtype, rejectreason, serializedrequest, olddataupdateserialized, parentid, magicfield)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ApprovalPipelineUpdate(id bigint DEFAULT NULL, makerid int DEFAULT NULL,
    checkerid int DEFAULT NULL, creationdate timestamp DEFAULT NULL, checkingdate timestamp DEFAULT NULL,
    bankid bigint DEFAULT NULL, actiontype int DEFAULT NULL, status int DEFAULT NULL, operationtype int DEFAULT NULL,
    rejectreason varchar DEFAULT NULL, serializedrequest text DEFAULT NULL, olddataupdateserialized text DEFAULT NULL,
    parentid bigint DEFAULT NULL, magicfield varchar DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE ApprovalPipeline p SET
        CheckerId = solranex_ApprovalPipelineUpdate.checkerid,
        CheckingDate = solranex_ApprovalPipelineUpdate.checkingdate,
        Status = coalesce(solranex_ApprovalPipelineUpdate.status, p.Status),
        RejectReason = solranex_ApprovalPipelineUpdate.rejectreason,
        OldDataUpdateSerialized = coalesce(solranex_ApprovalPipelineUpdate.olddataupdateserialized, p.OldDataUpdateSerialized),
        MagicField = coalesce(solranex_ApprovalPipelineUpdate.magicfield, p.MagicField)
    WHERE p.Id = solranex_ApprovalPipelineUpdate.id
    RETURNING p.Id
$$ LANGUAGE sql;

-- A pipeline of the bank (any bank when 0).
CREATE OR REPLACE FUNCTION solranex_ApprovalPipelineSelect(id bigint DEFAULT NULL, bankid bigint DEFAULT NULL)
RETURNS SETOF ApprovalPipeline AS $$
    SELECT * FROM ApprovalPipeline p
    WHERE p.Id = solranex_ApprovalPipelineSelect.id
      AND (coalesce(solranex_ApprovalPipelineSelect.bankid, 0) = 0 OR p.BankId = solranex_ApprovalPipelineSelect.bankid)
$$ LANGUAGE sql;

-- How many pipelines of the bank of this action a checker took to this status on the date.
CREATE OR REPLACE FUNCTION solranex_ApprovalPipelineSelectCount(bankid bigint DEFAULT NULL, actiontype int DEFAULT NULL,
    status int DEFAULT NULL, date timestamp DEFAULT NULL)
RETURNS int AS $$
    SELECT count(*)::int FROM ApprovalPipeline p
    WHERE p.BankId = solranex_ApprovalPipelineSelectCount.bankid AND p.ActionType = solranex_ApprovalPipelineSelectCount.actiontype
      AND p.Status = solranex_ApprovalPipelineSelectCount.status
      AND p.CheckingDate >= solranex_ApprovalPipelineSelectCount.date::date
      AND p.CheckingDate < solranex_ApprovalPipelineSelectCount.date::date + 1
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ApprovalPipelineChildId(parentid bigint DEFAULT NULL)
RETURNS bigint AS $$
    SELECT coalesce(max(p.Id), 0) FROM ApprovalPipeline p WHERE p.ParentId = solranex_ApprovalPipelineChildId.parentid
$$ LANGUAGE sql;

-- The waiting pipeline of an entity (its id in MagicField): the entity is locked while it waits.
CREATE OR REPLACE FUNCTION solranex_ApprovalPipelineSelectByMagicField(magicfield varchar DEFAULT NULL,
    bankid bigint DEFAULT NULL, operationtype int DEFAULT NULL)
RETURNS SETOF ApprovalPipeline AS $$
    SELECT * FROM ApprovalPipeline p
    WHERE p.MagicField = solranex_ApprovalPipelineSelectByMagicField.magicfield
      AND p.OperationType = solranex_ApprovalPipelineSelectByMagicField.operationtype
      AND (coalesce(solranex_ApprovalPipelineSelectByMagicField.bankid, 0) = 0 OR p.BankId = solranex_ApprovalPipelineSelectByMagicField.bankid)
      AND p.Status IN (0, 4)
    ORDER BY p.Id DESC LIMIT 1
$$ LANGUAGE sql;

-- How many of the listed pipelines are missing or not waiting for a checker.
CREATE OR REPLACE FUNCTION solranex_IsApprovalPipelineNotWaiting(ids bigint[] DEFAULT NULL)
RETURNS bigint AS $$
    SELECT count(*) FROM unnest(ids) i
    WHERE NOT EXISTS (SELECT 1 FROM ApprovalPipeline p WHERE p.Id = i AND p.Status IN (0, 4))
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_UpdateApprovalPipelineStatus(ids bigint[] DEFAULT NULL, status int DEFAULT NULL)
RETURNS int AS $$
    WITH changed AS (UPDATE ApprovalPipeline p SET Status = solranex_UpdateApprovalPipelineStatus.status
                     WHERE p.Id = ANY (ids) RETURNING p.Id)
    SELECT count(*)::int FROM changed
$$ LANGUAGE sql;

-- The pipelines of a search, newest first: of the bank, one pipeline, a maker or checker, a status, an operation and
-- action, created in the period, of a bulk approval; with the names of maker and checker and the last error.
CREATE OR REPLACE FUNCTION solranex_ApprovalPipelineSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    bankid bigint DEFAULT NULL, pipelineid bigint DEFAULT NULL, makeruserid bigint DEFAULT NULL,
    checkeruserid bigint DEFAULT NULL, creationdatefrom timestamp DEFAULT NULL, creationdateto timestamp DEFAULT NULL,
    statusid int DEFAULT NULL, magicfield varchar DEFAULT NULL, operationtype int DEFAULT NULL, actiontype int DEFAULT NULL,
    bulkbatchid bigint DEFAULT NULL)
RETURNS TABLE (Id bigint, MakerId int, CheckerId int, CreationDate timestamp, CheckingDate timestamp, BankId bigint,
    ActionType int, Status int, OperationType int, RejectReason varchar, SerializedRequest text,
    OldDataUpdateSerialized text, ParentId bigint, MagicField varchar, MakerName varchar, CheckerName varchar,
    DestinationName varchar, MessageError text, TotalCount int) AS $$
    SELECT p.Id, p.MakerId, p.CheckerId, p.CreationDate, p.CheckingDate, p.BankId, p.ActionType, p.Status, p.OperationType,
           p.RejectReason, p.SerializedRequest, p.OldDataUpdateSerialized, p.ParentId, p.MagicField, mk.FullName,
           ck.FullName, NULL::varchar,
           (SELECT e.MessageError FROM ApprovalPipelineErrors e WHERE e.PipelineId = p.Id ORDER BY e.Id DESC LIMIT 1),
           (count(*) OVER ())::int
    FROM ApprovalPipeline p
    LEFT JOIN UserProfile mk ON mk.UserId = p.MakerId
    LEFT JOIN UserProfile ck ON ck.UserId = p.CheckerId
    WHERE (coalesce(solranex_ApprovalPipelineSearch.bankid, 0) = 0 OR p.BankId = solranex_ApprovalPipelineSearch.bankid)
      AND (coalesce(solranex_ApprovalPipelineSearch.pipelineid, 0) = 0 OR p.Id = solranex_ApprovalPipelineSearch.pipelineid)
      AND (coalesce(solranex_ApprovalPipelineSearch.makeruserid, 0) = 0 OR p.MakerId = solranex_ApprovalPipelineSearch.makeruserid)
      AND (coalesce(solranex_ApprovalPipelineSearch.checkeruserid, 0) = 0 OR p.CheckerId = solranex_ApprovalPipelineSearch.checkeruserid)
      AND (solranex_ApprovalPipelineSearch.creationdatefrom IS NULL OR p.CreationDate >= solranex_ApprovalPipelineSearch.creationdatefrom)
      AND (solranex_ApprovalPipelineSearch.creationdateto IS NULL OR p.CreationDate <= solranex_ApprovalPipelineSearch.creationdateto)
      AND (solranex_ApprovalPipelineSearch.statusid IS NULL OR p.Status = solranex_ApprovalPipelineSearch.statusid)
      AND (nullif(solranex_ApprovalPipelineSearch.magicfield, '') IS NULL OR p.MagicField = solranex_ApprovalPipelineSearch.magicfield)
      AND (solranex_ApprovalPipelineSearch.operationtype IS NULL OR p.OperationType = solranex_ApprovalPipelineSearch.operationtype)
      AND (solranex_ApprovalPipelineSearch.actiontype IS NULL OR p.ActionType = solranex_ApprovalPipelineSearch.actiontype)
      AND (coalesce(solranex_ApprovalPipelineSearch.bulkbatchid, 0) = 0 OR p.Id IN (SELECT d.ApprovalId FROM BulkApprovalDetails d
           WHERE d.BulkApprovalMasterId = solranex_ApprovalPipelineSearch.bulkbatchid))
    ORDER BY p.Id DESC
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ApprovalPipelineSearchGrid(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    bankid bigint DEFAULT NULL, pipelineid bigint DEFAULT NULL, makeruserid bigint DEFAULT NULL,
    checkeruserid bigint DEFAULT NULL, creationdatefrom timestamp DEFAULT NULL, creationdateto timestamp DEFAULT NULL,
    statusid int DEFAULT NULL, magicfield varchar DEFAULT NULL, operationtype int DEFAULT NULL, actiontype int DEFAULT NULL,
    bulkbatchid bigint DEFAULT NULL)
RETURNS TABLE (Id bigint, MakerId int, CheckerId int, CreationDate timestamp, CheckingDate timestamp, BankId bigint,
    ActionType int, Status int, OperationType int, RejectReason varchar, SerializedRequest text,
    OldDataUpdateSerialized text, ParentId bigint, MagicField varchar, MakerName varchar, CheckerName varchar,
    DestinationName varchar, MessageError text, TotalCount int) AS $$
    SELECT * FROM solranex_ApprovalPipelineSearch(displaylength, displaystart, bankid, pipelineid, makeruserid, checkeruserid,
        creationdatefrom, creationdateto, statusid, magicfield, operationtype, actiontype, bulkbatchid)
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ApprovalPipelineIdsSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    bankid bigint DEFAULT NULL, pipelineid bigint DEFAULT NULL, makeruserid bigint DEFAULT NULL,
    checkeruserid bigint DEFAULT NULL, creationdatefrom timestamp DEFAULT NULL, creationdateto timestamp DEFAULT NULL,
    statusid int DEFAULT NULL, magicfield varchar DEFAULT NULL, operationtype int DEFAULT NULL, actiontype int DEFAULT NULL,
    bulkbatchid bigint DEFAULT NULL)
RETURNS TABLE (Id bigint) AS $$
    SELECT s.Id FROM solranex_ApprovalPipelineSearch(displaylength, displaystart, bankid, pipelineid, makeruserid,
        checkeruserid, creationdatefrom, creationdateto, statusid, magicfield, operationtype, actiontype, bulkbatchid) s
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ApprovalPipelineErrorsInsert(pipelineid bigint DEFAULT NULL,
    messageerror text DEFAULT NULL, requestdate timestamp DEFAULT NULL, checkerid int DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO ApprovalPipelineErrors (PipelineId, MessageError, RequestDate, CheckerId)
    VALUES (pipelineid, messageerror, coalesce(requestdate, now()), checkerid)
    RETURNING Id
$$ LANGUAGE sql;

-- Bulk approvals: a checker's list of pipelines (details) approved or rejected at once by the bulk worker.
CREATE OR REPLACE FUNCTION solranex_BulkApprovalMasterInsert(status int DEFAULT NULL, createdate timestamp DEFAULT NULL,
    userid int DEFAULT NULL, approvalscount int DEFAULT 0, actiontypeid int DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO BulkApprovalMaster (Status, CreateDate, UserId, ApprovalsCount, ActionTypeId)
    VALUES (status, coalesce(createdate, now()), userid, coalesce(approvalscount, 0), actiontypeid)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkApprovalMasterUpdate(id bigint DEFAULT NULL, status int DEFAULT NULL,
    updatedate timestamp DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE BulkApprovalMaster m SET Status = solranex_BulkApprovalMasterUpdate.status,
        UpdateDate = coalesce(solranex_BulkApprovalMasterUpdate.updatedate, now())
    WHERE m.Id = solranex_BulkApprovalMasterUpdate.id
    RETURNING m.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkApprovalMasterSelect(id bigint DEFAULT NULL)
RETURNS SETOF BulkApprovalMaster AS $$
    SELECT * FROM BulkApprovalMaster m WHERE m.Id = solranex_BulkApprovalMasterSelect.id
$$ LANGUAGE sql;

-- The user's bulk approvals, newest first.
CREATE OR REPLACE FUNCTION solranex_BulkApprovalMasterSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    id bigint DEFAULT NULL, userid int DEFAULT NULL, status int DEFAULT NULL)
RETURNS TABLE (Id bigint, Status int, CreateDate timestamp, UpdateDate timestamp, UserId int, ApprovalsCount int,
    ActionTypeId int, TotalCount int) AS $$
    SELECT m.Id, m.Status, m.CreateDate, m.UpdateDate, m.UserId, m.ApprovalsCount, m.ActionTypeId, (count(*) OVER ())::int
    FROM BulkApprovalMaster m
    WHERE (coalesce(solranex_BulkApprovalMasterSearch.id, 0) = 0 OR m.Id = solranex_BulkApprovalMasterSearch.id)
      AND (coalesce(solranex_BulkApprovalMasterSearch.userid, 0) = 0 OR m.UserId = solranex_BulkApprovalMasterSearch.userid)
      AND (solranex_BulkApprovalMasterSearch.status IS NULL OR m.Status = solranex_BulkApprovalMasterSearch.status)
    ORDER BY m.Id DESC
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkApprovalDetailsInsert(bulkapprovalmasterid bigint DEFAULT NULL,
    recordstatus int DEFAULT NULL, createdate timestamp DEFAULT NULL, approvalid numeric DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO BulkApprovalDetails (BulkApprovalMasterId, RecordStatus, CreateDate, ApprovalId, RowNum)
    VALUES (bulkapprovalmasterid, recordstatus, coalesce(createdate, now()), approvalid,
        (SELECT count(*) + 1 FROM BulkApprovalDetails d
         WHERE d.BulkApprovalMasterId = solranex_BulkApprovalDetailsInsert.bulkapprovalmasterid))
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkApprovalDetailsUpdate(id bigint DEFAULT NULL, insertionmessage text DEFAULT NULL,
    recordstatus int DEFAULT NULL, updatedate timestamp DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE BulkApprovalDetails d SET InsertionMessage = solranex_BulkApprovalDetailsUpdate.insertionmessage,
        RecordStatus = solranex_BulkApprovalDetailsUpdate.recordstatus,
        UpdateDate = coalesce(solranex_BulkApprovalDetailsUpdate.updatedate, now())
    WHERE d.Id = solranex_BulkApprovalDetailsUpdate.id
    RETURNING d.Id
$$ LANGUAGE sql;

-- One detail (id), or the details of a bulk approval.
CREATE OR REPLACE FUNCTION solranex_BulkApprovalDetailsSelect(id bigint DEFAULT NULL, bulkapprovalmasterid bigint DEFAULT NULL)
RETURNS SETOF BulkApprovalDetails AS $$
    SELECT * FROM BulkApprovalDetails d
    WHERE (coalesce(solranex_BulkApprovalDetailsSelect.id, 0) = 0 OR d.Id = solranex_BulkApprovalDetailsSelect.id)
      AND (coalesce(solranex_BulkApprovalDetailsSelect.bulkapprovalmasterid, 0) = 0
           OR d.BulkApprovalMasterId = solranex_BulkApprovalDetailsSelect.bulkapprovalmasterid)
    ORDER BY d.Id
$$ LANGUAGE sql;

-- A page of a bulk approval's details (of the user's own bulk approvals), of a status.
CREATE OR REPLACE FUNCTION solranex_BulkApprovalDetailsSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    bulkapprovalmasterid bigint DEFAULT NULL, userid int DEFAULT NULL, status int DEFAULT NULL)
RETURNS TABLE (Id bigint, BulkApprovalMasterId bigint, ValidationMessage text, InsertionMessage text, RecordStatus int,
    CreateDate timestamp, UpdateDate timestamp, RowNum int, ApprovalId numeric, TotalCount int) AS $$
    SELECT d.Id, d.BulkApprovalMasterId, d.ValidationMessage, d.InsertionMessage, d.RecordStatus, d.CreateDate, d.UpdateDate,
           d.RowNum, d.ApprovalId, (count(*) OVER ())::int
    FROM BulkApprovalDetails d JOIN BulkApprovalMaster m ON m.Id = d.BulkApprovalMasterId
    WHERE d.BulkApprovalMasterId = solranex_BulkApprovalDetailsSearch.bulkapprovalmasterid
      AND (coalesce(solranex_BulkApprovalDetailsSearch.userid, 0) = 0 OR m.UserId = solranex_BulkApprovalDetailsSearch.userid)
      AND (solranex_BulkApprovalDetailsSearch.status IS NULL OR d.RecordStatus = solranex_BulkApprovalDetailsSearch.status)
    ORDER BY d.RowNum, d.Id
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

-- Approval batches of settlement (issue 19 makes and decides them): a page of the batches of a search, newest first,
-- with the names of maker and checker. Status NULL: any (0 waiting, 1 approved, 2 rejected, 3 not valid).
CREATE OR REPLACE FUNCTION solranex_ApprovalBatchSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    batchid bigint DEFAULT NULL, batchno varchar DEFAULT NULL, transactionid bigint DEFAULT NULL,
    startdate timestamp DEFAULT NULL, enddate timestamp DEFAULT NULL, makeruserid int DEFAULT NULL,
    checkeruserid int DEFAULT NULL, statusid int DEFAULT NULL)
RETURNS TABLE (ID int, Status int, CreateDate timestamp, UpdateDate timestamp, MakerId int, CheckerId int, Count int,
    BatchNo varchar, IsSettle boolean, RejectReason varchar, ParentId int, AMSId bigint, MakerName varchar,
    CheckerName varchar, MessageError varchar, TotalCount int) AS $$
    SELECT b.ID, b.Status, b.CreateDate, b.UpdateDate, b.MakerId, b.CheckerId, b.Count, b.BatchNo, b.IsSettle,
           b.RejectReason, b.ParentId, b.AMSId, mk.FullName, ck.FullName,
           (SELECT d.Message FROM ApprovalBatchDetail d WHERE d.BatchId = b.ID AND d.Message IS NOT NULL ORDER BY d.Id LIMIT 1),
           (count(*) OVER ())::int
    FROM ApprovalBatch b
    LEFT JOIN UserProfile mk ON mk.UserId = b.MakerId
    LEFT JOIN UserProfile ck ON ck.UserId = b.CheckerId
    WHERE (coalesce(solranex_ApprovalBatchSearch.batchid, 0) = 0 OR b.ID = solranex_ApprovalBatchSearch.batchid)
      AND (nullif(solranex_ApprovalBatchSearch.batchno, '') IS NULL OR b.BatchNo = solranex_ApprovalBatchSearch.batchno)
      AND (coalesce(solranex_ApprovalBatchSearch.transactionid, 0) = 0 OR EXISTS (SELECT 1 FROM ApprovalBatchDetail d
           WHERE d.BatchId = b.ID AND d.TxnId = solranex_ApprovalBatchSearch.transactionid))
      AND (solranex_ApprovalBatchSearch.startdate IS NULL OR b.CreateDate >= solranex_ApprovalBatchSearch.startdate)
      AND (solranex_ApprovalBatchSearch.enddate IS NULL OR b.CreateDate <= solranex_ApprovalBatchSearch.enddate)
      AND (coalesce(solranex_ApprovalBatchSearch.makeruserid, 0) = 0 OR b.MakerId = solranex_ApprovalBatchSearch.makeruserid)
      AND (coalesce(solranex_ApprovalBatchSearch.checkeruserid, 0) = 0 OR b.CheckerId = solranex_ApprovalBatchSearch.checkeruserid)
      AND (solranex_ApprovalBatchSearch.statusid IS NULL OR b.Status = solranex_ApprovalBatchSearch.statusid)
    ORDER BY b.ID DESC
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ApprovalBatchIdsSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    batchid bigint DEFAULT NULL, batchno varchar DEFAULT NULL, transactionid bigint DEFAULT NULL,
    startdate timestamp DEFAULT NULL, enddate timestamp DEFAULT NULL, makeruserid int DEFAULT NULL,
    checkeruserid int DEFAULT NULL, statusid int DEFAULT NULL)
RETURNS TABLE (Id int) AS $$
    SELECT s.ID FROM solranex_ApprovalBatchSearch(displaylength, displaystart, batchid, batchno, transactionid, startdate,
        enddate, makeruserid, checkeruserid, statusid) s
$$ LANGUAGE sql;

-- The listed batches (those a checker decides at once), each with the count of their transactions.
CREATE OR REPLACE FUNCTION solranex_ApprovalBatchSelectByIds(ids bigint[] DEFAULT NULL)
RETURNS TABLE (ID int, Status int, CreateDate timestamp, UpdateDate timestamp, MakerId int, CheckerId int, Count int,
    BatchNo varchar, IsSettle boolean, RejectReason varchar, ParentId int, AMSId bigint, TotalCount int) AS $$
    SELECT b.ID, b.Status, b.CreateDate, b.UpdateDate, b.MakerId, b.CheckerId, b.Count, b.BatchNo, b.IsSettle,
           b.RejectReason, b.ParentId, b.AMSId, (count(*) OVER ())::int
    FROM ApprovalBatch b WHERE b.ID = ANY (ids)
    ORDER BY b.ID
$$ LANGUAGE sql;

-- A page of a batch's transactions with their merchant, terminal and balance movement (amounts in minor units).
CREATE OR REPLACE FUNCTION solranex_ApprovalBatchDetailSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    batchid int DEFAULT NULL, txnid bigint DEFAULT NULL, merchantrefid bigint DEFAULT NULL,
    terminalnodeid bigint DEFAULT NULL)
RETURNS TABLE (Id int, BatchId int, TxnId bigint, StatusId int, Message varchar, MerchantName varchar,
    MerchantId numeric, TerminalId numeric, NetAmount numeric, MDRCalcValue numeric, ConsumerAmount numeric,
    IsSettled boolean, IsSuspect boolean, IsWithdrawal boolean, TotalCount int) AS $$
    SELECT d.Id, d.BatchId, d.TxnId, d.StatusId, d.Message, m.MerchantName, m.MerchantId::numeric, t.TerminalId,
           a.NetAmount, a.MDRCalcValue, a.ConsumerAmount, coalesce(a.IsSettled, false), coalesce(a.IsSuspect, false),
           coalesce(a.IsWithdrawal, false), (count(*) OVER ())::int
    FROM ApprovalBatchDetail d
    LEFT JOIN Transactions t ON t.ID = d.TxnId
    LEFT JOIN LATERAL (SELECT * FROM AMSTransactions x WHERE x.TxnId = d.TxnId ORDER BY x.Id LIMIT 1) a ON true
    LEFT JOIN Merchant m ON m.MerchantRefId = coalesce(a.MerchantRefID, t.MerchantRefId)
    WHERE d.BatchId = solranex_ApprovalBatchDetailSearch.batchid
      AND (coalesce(solranex_ApprovalBatchDetailSearch.txnid, 0) = 0 OR d.TxnId = solranex_ApprovalBatchDetailSearch.txnid)
      AND (coalesce(solranex_ApprovalBatchDetailSearch.merchantrefid, 0) = 0 OR m.MerchantRefId = solranex_ApprovalBatchDetailSearch.merchantrefid)
      AND (coalesce(solranex_ApprovalBatchDetailSearch.terminalnodeid, 0) = 0 OR t.TerminalNodeId = solranex_ApprovalBatchDetailSearch.terminalnodeid)
    ORDER BY d.Id
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;
