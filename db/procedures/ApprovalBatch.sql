-- Procedures of SOLRANEX.DBHelper.ApprovalBatchDBHelper and ApprovalBatchDetailDBHelper that a manual settlement
-- uses (issue 19): a batch of a merchant's balance movements (by transaction id) waiting (Status 0) for a checker to
-- approve (1) or reject (2) their settlement (IsSettle) or their hold as suspect.

CREATE OR REPLACE FUNCTION solranex_ApprovalBatchInsert(status int DEFAULT 0, createdate timestamp DEFAULT NULL,
    makerid int DEFAULT NULL, count int DEFAULT 0, batchno varchar DEFAULT NULL, issettle boolean DEFAULT true,
    parentid int DEFAULT NULL)
RETURNS int AS $$
    INSERT INTO ApprovalBatch (Status, CreateDate, MakerId, Count, BatchNo, IsSettle, ParentId)
    VALUES (coalesce(status, 0), coalesce(createdate, now()), makerid, coalesce(count, 0), batchno, coalesce(issettle, true),
        parentid)
    RETURNING ID
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ApprovalBatchUpdate(id int DEFAULT NULL, status int DEFAULT NULL,
    checkerid int DEFAULT NULL, updatedate timestamp DEFAULT NULL, rejectreason varchar DEFAULT NULL,
    amsid bigint DEFAULT NULL)
RETURNS int AS $$
    UPDATE ApprovalBatch b SET Status = solranex_ApprovalBatchUpdate.status, CheckerId = solranex_ApprovalBatchUpdate.checkerid,
        UpdateDate = coalesce(solranex_ApprovalBatchUpdate.updatedate, now()), RejectReason = solranex_ApprovalBatchUpdate.rejectreason,
        AMSId = solranex_ApprovalBatchUpdate.amsid
    WHERE b.ID = solranex_ApprovalBatchUpdate.id
    RETURNING b.ID
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ApprovalBatchSelect(id int DEFAULT NULL)
RETURNS SETOF ApprovalBatch AS $$
    SELECT * FROM ApprovalBatch b WHERE b.ID = solranex_ApprovalBatchSelect.id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ApprovalBatchDetailInsert(batchid int DEFAULT NULL, txnid bigint DEFAULT NULL,
    statusid int DEFAULT NULL, message varchar DEFAULT NULL)
RETURNS int AS $$
    INSERT INTO ApprovalBatchDetail (BatchId, TxnId, StatusId, Message) VALUES (batchid, txnid, statusid, message)
    RETURNING Id
$$ LANGUAGE sql;

-- The batch's transactions take the batch's status; answers them.
CREATE OR REPLACE FUNCTION solranex_UpdateApprovalBatchDetailStatusId(batchid int DEFAULT NULL)
RETURNS SETOF ApprovalBatchDetail AS $$
    UPDATE ApprovalBatchDetail d SET StatusId = b.Status
    FROM ApprovalBatch b WHERE b.ID = d.BatchId AND d.BatchId = solranex_UpdateApprovalBatchDetailStatusId.batchid
    RETURNING d.*
$$ LANGUAGE sql;
