-- Procedures of the bulk uploads' DB helpers: BulkActionsDBHelper (the bulk worker's queue), BulkMerchantMaster/Details,
-- BulkTerminalMaster/Details, BulkRefundMaster/Details and BulkDisputeMaster/Details DB helpers. A master search lists a
-- bank's files (bankid 0: every bank's), newest first; a details search a file's rows in the file's order (validrecord:
-- only the rows that passed validation).

CREATE OR REPLACE FUNCTION solranex_BulkActionsInsert(bulkmerchantmasterid bigint DEFAULT NULL, bulkterminalmasterid bigint DEFAULT NULL,
    bulkapprovalmasterid bigint DEFAULT NULL, creationdate timestamp DEFAULT NULL, statusid int DEFAULT NULL, onspot boolean DEFAULT NULL)
RETURNS int AS $$
    INSERT INTO BulkActions (BulkMerchantMasterId, BulkTerminalMasterId, BulkApprovalMasterId, CreationDate, StatusId, OnSpot)
    VALUES (bulkmerchantmasterid, bulkterminalmasterid, bulkapprovalmasterid, coalesce(creationdate, now()), statusid, coalesce(onspot, false))
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkActionsUpdate(id int DEFAULT NULL, updateddate timestamp DEFAULT NULL, statusid int DEFAULT NULL)
RETURNS int AS $$
    UPDATE BulkActions b SET UpdatedDate = solranex_BulkActionsUpdate.updateddate, StatusId = solranex_BulkActionsUpdate.statusid
    WHERE b.Id = solranex_BulkActionsUpdate.id
    RETURNING b.Id
$$ LANGUAGE sql;

-- The latest action of the given id or file.
CREATE OR REPLACE FUNCTION solranex_BulkActionsSelect(id int DEFAULT NULL, bulkmerchantmasterid bigint DEFAULT NULL,
    bulkterminalmasterid bigint DEFAULT NULL, bulkapprovalmasterid bigint DEFAULT NULL)
RETURNS SETOF BulkActions AS $$
    SELECT * FROM BulkActions b
    WHERE (solranex_BulkActionsSelect.id IS NULL OR b.Id = solranex_BulkActionsSelect.id)
      AND (solranex_BulkActionsSelect.bulkmerchantmasterid IS NULL OR b.BulkMerchantMasterId = solranex_BulkActionsSelect.bulkmerchantmasterid)
      AND (solranex_BulkActionsSelect.bulkterminalmasterid IS NULL OR b.BulkTerminalMasterId = solranex_BulkActionsSelect.bulkterminalmasterid)
      AND (solranex_BulkActionsSelect.bulkapprovalmasterid IS NULL OR b.BulkApprovalMasterId = solranex_BulkActionsSelect.bulkapprovalmasterid)
    ORDER BY b.Id DESC LIMIT 1
$$ LANGUAGE sql;

-- The pending actions of a kind (1: bulk approvals, 2: bulk terminal files), oldest first.
CREATE OR REPLACE FUNCTION solranex_SelectInQueuedBulkActions(typeid int DEFAULT NULL, onspot boolean DEFAULT NULL)
RETURNS SETOF BulkActions AS $$
    SELECT * FROM BulkActions b
    WHERE b.StatusId = 1 AND b.OnSpot = coalesce(solranex_SelectInQueuedBulkActions.onspot, false)
      AND CASE typeid WHEN 1 THEN b.BulkApprovalMasterId IS NOT NULL WHEN 2 THEN b.BulkTerminalMasterId IS NOT NULL ELSE false END
    ORDER BY b.Id
$$ LANGUAGE sql;

-- Merchant files.
CREATE OR REPLACE FUNCTION solranex_BulkMerchantMasterInsert(filename varchar DEFAULT NULL, filepath varchar DEFAULT NULL, status int DEFAULT NULL,
    createdate timestamp DEFAULT NULL, userid bigint DEFAULT NULL, bankid bigint DEFAULT NULL, merchantcount int DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO BulkMerchantMaster (FileName, FilePath, Status, CreateDate, UserId, BankId, MerchantCount)
    VALUES (filename, filepath, status, coalesce(createdate, now()), userid, bankid, coalesce(merchantcount, 0))
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkMerchantMasterUpdate(id bigint DEFAULT NULL, status int DEFAULT NULL, updatedate timestamp DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE BulkMerchantMaster m SET Status = solranex_BulkMerchantMasterUpdate.status, UpdateDate = solranex_BulkMerchantMasterUpdate.updatedate
    WHERE m.Id = solranex_BulkMerchantMasterUpdate.id
    RETURNING m.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkMerchantMasterSelect(id bigint DEFAULT NULL)
RETURNS SETOF BulkMerchantMaster AS $$
    SELECT * FROM BulkMerchantMaster m WHERE m.Id = solranex_BulkMerchantMasterSelect.id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkMerchantMasterSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0, sortcol varchar DEFAULT NULL,
    sortdir varchar DEFAULT NULL, id bigint DEFAULT NULL, bankid bigint DEFAULT NULL, userid bigint DEFAULT NULL, status int DEFAULT NULL)
RETURNS TABLE (Id bigint, FileName varchar, FilePath varchar, Status int, CreateDate timestamp, UpdateDate timestamp, UserId bigint,
    BankId bigint, MerchantCount int, TotalCount int) AS $$
    SELECT m.Id, m.FileName, m.FilePath, m.Status, m.CreateDate, m.UpdateDate, m.UserId, m.BankId, m.MerchantCount, (count(*) OVER ())::int
    FROM BulkMerchantMaster m
    WHERE (coalesce(solranex_BulkMerchantMasterSearch.id, 0) = 0 OR m.Id = solranex_BulkMerchantMasterSearch.id)
      AND (coalesce(solranex_BulkMerchantMasterSearch.bankid, 0) = 0 OR m.BankId = solranex_BulkMerchantMasterSearch.bankid)
      AND (solranex_BulkMerchantMasterSearch.status IS NULL OR m.Status = solranex_BulkMerchantMasterSearch.status)
    ORDER BY m.Id DESC
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkMerchantDetailsInsert(bulkmerchantmasterid bigint DEFAULT NULL, merchantobj text DEFAULT NULL,
    merchantname varchar DEFAULT NULL, validationmessage varchar DEFAULT NULL, recordstatus int DEFAULT NULL, createdate timestamp DEFAULT NULL,
    rownum int DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO BulkMerchantDetails (BulkMerchantMasterId, MerchantObj, MerchantName, ValidationMessage, RecordStatus, CreateDate, RowNum)
    VALUES (bulkmerchantmasterid, merchantobj, merchantname, validationmessage, recordstatus, coalesce(createdate, now()), rownum)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkMerchantDetailsUpdate(id bigint DEFAULT NULL, validationmessage varchar DEFAULT NULL,
    insertionmessage varchar DEFAULT NULL, recordstatus int DEFAULT NULL, updatedate timestamp DEFAULT NULL, merchantrefid bigint DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE BulkMerchantDetails d SET ValidationMessage = solranex_BulkMerchantDetailsUpdate.validationmessage,
        InsertionMessage = solranex_BulkMerchantDetailsUpdate.insertionmessage, RecordStatus = solranex_BulkMerchantDetailsUpdate.recordstatus,
        UpdateDate = solranex_BulkMerchantDetailsUpdate.updatedate, MerchantRefId = solranex_BulkMerchantDetailsUpdate.merchantrefid
    WHERE d.Id = solranex_BulkMerchantDetailsUpdate.id
    RETURNING d.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkMerchantDetailsSelect(id bigint DEFAULT NULL, bulkmerchantmasterid bigint DEFAULT NULL)
RETURNS SETOF BulkMerchantDetails AS $$
    SELECT * FROM BulkMerchantDetails d
    WHERE (solranex_BulkMerchantDetailsSelect.id IS NULL OR d.Id = solranex_BulkMerchantDetailsSelect.id)
      AND (solranex_BulkMerchantDetailsSelect.bulkmerchantmasterid IS NULL OR d.BulkMerchantMasterId = solranex_BulkMerchantDetailsSelect.bulkmerchantmasterid)
    ORDER BY d.RowNum
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkMerchantDetailsSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0, sortcol varchar DEFAULT NULL,
    sortdir varchar DEFAULT NULL, bulkmerchantmasterid bigint DEFAULT NULL, bankid bigint DEFAULT NULL, merchantname varchar DEFAULT NULL,
    userid bigint DEFAULT NULL, status int DEFAULT NULL, validrecord boolean DEFAULT NULL)
RETURNS TABLE (Id bigint, BulkMerchantMasterId bigint, MerchantObj text, MerchantName varchar, ValidationMessage varchar, InsertionMessage varchar,
    RecordStatus int, CreateDate timestamp, UpdateDate timestamp, RowNum int, MerchantRefId bigint, TotalCount int) AS $$
    SELECT d.Id, d.BulkMerchantMasterId, d.MerchantObj, d.MerchantName, d.ValidationMessage, d.InsertionMessage, d.RecordStatus, d.CreateDate,
        d.UpdateDate, d.RowNum, d.MerchantRefId, (count(*) OVER ())::int
    FROM BulkMerchantDetails d JOIN BulkMerchantMaster m ON m.Id = d.BulkMerchantMasterId
    WHERE d.BulkMerchantMasterId = solranex_BulkMerchantDetailsSearch.bulkmerchantmasterid
      AND (coalesce(solranex_BulkMerchantDetailsSearch.bankid, 0) = 0 OR m.BankId = solranex_BulkMerchantDetailsSearch.bankid)
      AND (nullif(solranex_BulkMerchantDetailsSearch.merchantname, '') IS NULL OR d.MerchantName ILIKE '%' || solranex_BulkMerchantDetailsSearch.merchantname || '%')
      AND (solranex_BulkMerchantDetailsSearch.status IS NULL OR d.RecordStatus = solranex_BulkMerchantDetailsSearch.status)
      AND (NOT coalesce(validrecord, false) OR d.ValidationMessage IS NULL)
    ORDER BY d.RowNum
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

-- Terminal files.
CREATE OR REPLACE FUNCTION solranex_BulkTerminalMasterInsert(filename varchar DEFAULT NULL, filepath varchar DEFAULT NULL, status int DEFAULT NULL,
    createdate timestamp DEFAULT NULL, userid bigint DEFAULT NULL, bankid bigint DEFAULT NULL, terminalcount int DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO BulkTerminalMaster (FileName, FilePath, Status, CreateDate, UserId, BankId, TerminalCount)
    VALUES (filename, filepath, status, coalesce(createdate, now()), userid, bankid, coalesce(terminalcount, 0))
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkTerminalMasterUpdate(id bigint DEFAULT NULL, status int DEFAULT NULL, updatedate timestamp DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE BulkTerminalMaster m SET Status = solranex_BulkTerminalMasterUpdate.status, UpdateDate = solranex_BulkTerminalMasterUpdate.updatedate
    WHERE m.Id = solranex_BulkTerminalMasterUpdate.id
    RETURNING m.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkTerminalMasterSelect(id bigint DEFAULT NULL)
RETURNS SETOF BulkTerminalMaster AS $$
    SELECT * FROM BulkTerminalMaster m WHERE m.Id = solranex_BulkTerminalMasterSelect.id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkTerminalMasterSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0, sortcol varchar DEFAULT NULL,
    sortdir varchar DEFAULT NULL, id bigint DEFAULT NULL, bankid bigint DEFAULT NULL, userid bigint DEFAULT NULL, status int DEFAULT NULL)
RETURNS TABLE (Id bigint, FileName varchar, FilePath varchar, Status int, CreateDate timestamp, UpdateDate timestamp, UserId bigint,
    BankId bigint, TerminalCount int, TotalCount int) AS $$
    SELECT m.Id, m.FileName, m.FilePath, m.Status, m.CreateDate, m.UpdateDate, m.UserId, m.BankId, m.TerminalCount, (count(*) OVER ())::int
    FROM BulkTerminalMaster m
    WHERE (coalesce(solranex_BulkTerminalMasterSearch.id, 0) = 0 OR m.Id = solranex_BulkTerminalMasterSearch.id)
      AND (coalesce(solranex_BulkTerminalMasterSearch.bankid, 0) = 0 OR m.BankId = solranex_BulkTerminalMasterSearch.bankid)
      AND (solranex_BulkTerminalMasterSearch.status IS NULL OR m.Status = solranex_BulkTerminalMasterSearch.status)
    ORDER BY m.Id DESC
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkTerminalDetailsInsert(bulkterminalmasterid bigint DEFAULT NULL, terminalobj text DEFAULT NULL,
    validationmessage varchar DEFAULT NULL, recordstatus int DEFAULT NULL, createdate timestamp DEFAULT NULL, rownum int DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO BulkTerminalDetails (BulkTerminalMasterId, TerminalObj, ValidationMessage, RecordStatus, CreateDate, RowNum)
    VALUES (bulkterminalmasterid, terminalobj, validationmessage, recordstatus, coalesce(createdate, now()), rownum)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkTerminalDetailsUpdate(id bigint DEFAULT NULL, validationmessage varchar DEFAULT NULL,
    insertionmessage varchar DEFAULT NULL, recordstatus int DEFAULT NULL, updatedate timestamp DEFAULT NULL, terminalid numeric DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE BulkTerminalDetails d SET ValidationMessage = solranex_BulkTerminalDetailsUpdate.validationmessage,
        InsertionMessage = solranex_BulkTerminalDetailsUpdate.insertionmessage, RecordStatus = solranex_BulkTerminalDetailsUpdate.recordstatus,
        UpdateDate = solranex_BulkTerminalDetailsUpdate.updatedate, TerminalID = solranex_BulkTerminalDetailsUpdate.terminalid
    WHERE d.Id = solranex_BulkTerminalDetailsUpdate.id
    RETURNING d.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkTerminalDetailsSelect(id bigint DEFAULT NULL, bulkterminalmasterid bigint DEFAULT NULL)
RETURNS SETOF BulkTerminalDetails AS $$
    SELECT * FROM BulkTerminalDetails d
    WHERE (solranex_BulkTerminalDetailsSelect.id IS NULL OR d.Id = solranex_BulkTerminalDetailsSelect.id)
      AND (solranex_BulkTerminalDetailsSelect.bulkterminalmasterid IS NULL OR d.BulkTerminalMasterId = solranex_BulkTerminalDetailsSelect.bulkterminalmasterid)
    ORDER BY d.RowNum
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkTerminalDetailsSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0, sortcol varchar DEFAULT NULL,
    sortdir varchar DEFAULT NULL, bulkterminalmasterid bigint DEFAULT NULL, bankid bigint DEFAULT NULL, terminalname varchar DEFAULT NULL,
    userid bigint DEFAULT NULL, status int DEFAULT NULL, validrecord boolean DEFAULT NULL)
RETURNS TABLE (Id bigint, BulkTerminalMasterId bigint, TerminalObj text, ValidationMessage varchar, InsertionMessage varchar, RecordStatus int,
    CreateDate timestamp, UpdateDate timestamp, RowNum int, TerminalID numeric, TotalCount int) AS $$
    SELECT d.Id, d.BulkTerminalMasterId, d.TerminalObj, d.ValidationMessage, d.InsertionMessage, d.RecordStatus, d.CreateDate, d.UpdateDate,
        d.RowNum, d.TerminalID, (count(*) OVER ())::int
    FROM BulkTerminalDetails d JOIN BulkTerminalMaster m ON m.Id = d.BulkTerminalMasterId
    WHERE d.BulkTerminalMasterId = solranex_BulkTerminalDetailsSearch.bulkterminalmasterid
      AND (coalesce(solranex_BulkTerminalDetailsSearch.bankid, 0) = 0 OR m.BankId = solranex_BulkTerminalDetailsSearch.bankid)
      AND (nullif(terminalname, '') IS NULL OR d.TerminalObj::json->>'TerminalName' ILIKE '%' || terminalname || '%')
      AND (solranex_BulkTerminalDetailsSearch.status IS NULL OR d.RecordStatus = solranex_BulkTerminalDetailsSearch.status)
      AND (NOT coalesce(validrecord, false) OR d.ValidationMessage IS NULL)
    ORDER BY d.RowNum
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

-- Refund files.
CREATE OR REPLACE FUNCTION solranex_BulkRefundMasterInsert(filename varchar DEFAULT NULL, filepath varchar DEFAULT NULL, status int DEFAULT NULL,
    createdate timestamp DEFAULT NULL, userid bigint DEFAULT NULL, bankid bigint DEFAULT NULL, count int DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO BulkRefundMaster (FileName, FilePath, Status, CreateDate, UserId, BankId, Count)
    VALUES (filename, filepath, status, coalesce(createdate, now()), userid, bankid, coalesce(solranex_BulkRefundMasterInsert.count, 0))
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkRefundMasterUpdate(id bigint DEFAULT NULL, status int DEFAULT NULL, updatedate timestamp DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE BulkRefundMaster m SET Status = solranex_BulkRefundMasterUpdate.status, UpdateDate = solranex_BulkRefundMasterUpdate.updatedate
    WHERE m.Id = solranex_BulkRefundMasterUpdate.id
    RETURNING m.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkRefundMasterSelect(id bigint DEFAULT NULL)
RETURNS SETOF BulkRefundMaster AS $$
    SELECT * FROM BulkRefundMaster m WHERE m.Id = solranex_BulkRefundMasterSelect.id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkRefundMasterSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0, sortcol varchar DEFAULT NULL,
    sortdir varchar DEFAULT NULL, id bigint DEFAULT NULL, bankid bigint DEFAULT NULL, userid bigint DEFAULT NULL, status int DEFAULT NULL)
RETURNS TABLE (Id bigint, FileName varchar, FilePath varchar, Status int, CreateDate timestamp, UpdateDate timestamp, UserId bigint,
    BankId bigint, Count int, TotalCount int) AS $$
    SELECT m.Id, m.FileName, m.FilePath, m.Status, m.CreateDate, m.UpdateDate, m.UserId, m.BankId, m.Count, (count(*) OVER ())::int
    FROM BulkRefundMaster m
    WHERE (coalesce(solranex_BulkRefundMasterSearch.id, 0) = 0 OR m.Id = solranex_BulkRefundMasterSearch.id)
      AND (coalesce(solranex_BulkRefundMasterSearch.bankid, 0) = 0 OR m.BankId = solranex_BulkRefundMasterSearch.bankid)
      AND (solranex_BulkRefundMasterSearch.status IS NULL OR m.Status = solranex_BulkRefundMasterSearch.status)
    ORDER BY m.Id DESC
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkRefundDetailsInsert(bulkrefundmasterid bigint DEFAULT NULL, systemreference varchar DEFAULT NULL,
    transactionamount numeric DEFAULT NULL, refundreason varchar DEFAULT NULL, status int DEFAULT NULL, createdate timestamp DEFAULT NULL,
    message varchar DEFAULT NULL, rownum int DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO BulkRefundDetails (BulkRefundMasterId, SystemReference, TransactionAmount, RefundReason, Status, CreateDate, Message, RowNum)
    VALUES (bulkrefundmasterid, systemreference, coalesce(transactionamount, 0), refundreason, status, coalesce(createdate, now()), message, rownum)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkRefundDetailsUpdate(id bigint DEFAULT NULL, message varchar DEFAULT NULL, status int DEFAULT NULL,
    updatedate timestamp DEFAULT NULL, externaltxnid varchar DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE BulkRefundDetails d SET Message = solranex_BulkRefundDetailsUpdate.message, Status = solranex_BulkRefundDetailsUpdate.status,
        UpdateDate = solranex_BulkRefundDetailsUpdate.updatedate, ExternalTxnId = solranex_BulkRefundDetailsUpdate.externaltxnid
    WHERE d.Id = solranex_BulkRefundDetailsUpdate.id
    RETURNING d.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkRefundDetailsSelect(id bigint DEFAULT NULL, bulkrefundmasterid bigint DEFAULT NULL)
RETURNS SETOF BulkRefundDetails AS $$
    SELECT * FROM BulkRefundDetails d
    WHERE (solranex_BulkRefundDetailsSelect.id IS NULL OR d.Id = solranex_BulkRefundDetailsSelect.id)
      AND (solranex_BulkRefundDetailsSelect.bulkrefundmasterid IS NULL OR d.BulkRefundMasterId = solranex_BulkRefundDetailsSelect.bulkrefundmasterid)
    ORDER BY d.RowNum
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkRefundDetailsSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0, sortcol varchar DEFAULT NULL,
    sortdir varchar DEFAULT NULL, bulkrefundmasterid bigint DEFAULT NULL, userid bigint DEFAULT NULL, systemreference varchar DEFAULT NULL,
    status int DEFAULT NULL)
RETURNS SETOF BulkRefundDetails AS $$
    SELECT * FROM BulkRefundDetails d
    WHERE d.BulkRefundMasterId = solranex_BulkRefundDetailsSearch.bulkrefundmasterid
      AND (nullif(solranex_BulkRefundDetailsSearch.systemreference, '') IS NULL OR d.SystemReference = trim(solranex_BulkRefundDetailsSearch.systemreference))
      AND (solranex_BulkRefundDetailsSearch.status IS NULL OR d.Status = solranex_BulkRefundDetailsSearch.status)
    ORDER BY d.RowNum
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

-- Dispute files.
CREATE OR REPLACE FUNCTION solranex_BulkDisputeMasterInsert(filename varchar DEFAULT NULL, filepath varchar DEFAULT NULL, status int DEFAULT NULL,
    createdate timestamp DEFAULT NULL, userid bigint DEFAULT NULL, bankid bigint DEFAULT NULL, recordscount int DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO BulkDisputeMaster (FileName, FilePath, Status, CreateDate, UserId, BankId, RecordsCount)
    VALUES (filename, filepath, status, coalesce(createdate, now()), userid, bankid, coalesce(recordscount, 0))
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkDisputeMasterUpdate(id bigint DEFAULT NULL, status int DEFAULT NULL, lastupdatedate timestamp DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE BulkDisputeMaster m SET Status = solranex_BulkDisputeMasterUpdate.status, LastUpdateDate = solranex_BulkDisputeMasterUpdate.lastupdatedate
    WHERE m.Id = solranex_BulkDisputeMasterUpdate.id
    RETURNING m.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkDisputeMasterSelect(id bigint DEFAULT NULL)
RETURNS SETOF BulkDisputeMaster AS $$
    SELECT * FROM BulkDisputeMaster m WHERE m.Id = solranex_BulkDisputeMasterSelect.id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkDisputeMasterSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0, sortcol varchar DEFAULT NULL,
    sortdir varchar DEFAULT NULL, id bigint DEFAULT NULL, bankid bigint DEFAULT NULL, status int DEFAULT NULL)
RETURNS TABLE (Id bigint, FileName varchar, FilePath varchar, Status int, CreateDate timestamp, LastUpdateDate timestamp, UserId bigint,
    BankId bigint, RecordsCount int, TotalCount int) AS $$
    SELECT m.Id, m.FileName, m.FilePath, m.Status, m.CreateDate, m.LastUpdateDate, m.UserId, m.BankId, m.RecordsCount, (count(*) OVER ())::int
    FROM BulkDisputeMaster m
    WHERE (coalesce(solranex_BulkDisputeMasterSearch.id, 0) = 0 OR m.Id = solranex_BulkDisputeMasterSearch.id)
      AND (coalesce(solranex_BulkDisputeMasterSearch.bankid, 0) = 0 OR m.BankId = solranex_BulkDisputeMasterSearch.bankid)
      AND (solranex_BulkDisputeMasterSearch.status IS NULL OR m.Status = solranex_BulkDisputeMasterSearch.status)
    ORDER BY m.Id DESC
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkDisputeDetailsInsert(bulkdisputemasterid bigint DEFAULT NULL, merchantid numeric DEFAULT NULL,
    merchantrefid int DEFAULT NULL, amount numeric DEFAULT NULL, iscredit boolean DEFAULT NULL, reason varchar DEFAULT NULL,
    createdate timestamp DEFAULT NULL, status int DEFAULT NULL, rownum int DEFAULT NULL, validationmessage varchar DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO BulkDisputeDetails (BulkDisputeMasterId, MerchantId, MerchantRefId, Amount, IsCredit, Reason, CreateDate, Status, RowNum,
        ValidationMessage)
    VALUES (bulkdisputemasterid, merchantid, merchantrefid, coalesce(amount, 0), coalesce(iscredit, false), reason, coalesce(createdate, now()),
        status, rownum, validationmessage)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkDisputeDetailsUpdate(id bigint DEFAULT NULL, insertionmessage varchar DEFAULT NULL, status int DEFAULT NULL,
    lastupdatedate timestamp DEFAULT NULL, approvalid bigint DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE BulkDisputeDetails d SET InsertionMessage = solranex_BulkDisputeDetailsUpdate.insertionmessage,
        Status = solranex_BulkDisputeDetailsUpdate.status, LastUpdateDate = solranex_BulkDisputeDetailsUpdate.lastupdatedate,
        ApprovalId = solranex_BulkDisputeDetailsUpdate.approvalid
    WHERE d.Id = solranex_BulkDisputeDetailsUpdate.id
    RETURNING d.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkDisputeDetailsSelect(id bigint DEFAULT NULL)
RETURNS SETOF BulkDisputeDetails AS $$
    SELECT * FROM BulkDisputeDetails d WHERE d.Id = solranex_BulkDisputeDetailsSelect.id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkDisputeDetailsSelectByBulkDisputeMasterId(bulkdisputemasterid bigint DEFAULT NULL)
RETURNS SETOF BulkDisputeDetails AS $$
    SELECT * FROM BulkDisputeDetails d WHERE d.BulkDisputeMasterId = solranex_BulkDisputeDetailsSelectByBulkDisputeMasterId.bulkdisputemasterid
    ORDER BY d.RowNum
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkDisputeDetailsSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0, sortcol varchar DEFAULT NULL,
    sortdir varchar DEFAULT NULL, bulkdisputemasterid bigint DEFAULT NULL, merchantrefid int DEFAULT NULL, status int DEFAULT NULL,
    approvedstatus int DEFAULT NULL)
RETURNS TABLE (Id bigint, BulkDisputeMasterId bigint, MerchantId numeric, MerchantRefId int, Amount numeric, IsCredit boolean, Reason varchar,
    CreateDate timestamp, LastUpdateDate timestamp, Status int, ApprovalId bigint, ValidationMessage varchar, InsertionMessage varchar, RowNum int,
    TotalCount int) AS $$
    SELECT d.Id, d.BulkDisputeMasterId, d.MerchantId, d.MerchantRefId, d.Amount, d.IsCredit, d.Reason, d.CreateDate, d.LastUpdateDate, d.Status,
        d.ApprovalId, d.ValidationMessage, d.InsertionMessage, d.RowNum, (count(*) OVER ())::int
    FROM BulkDisputeDetails d
    WHERE d.BulkDisputeMasterId = solranex_BulkDisputeDetailsSearch.bulkdisputemasterid
      AND (coalesce(solranex_BulkDisputeDetailsSearch.merchantrefid, 0) = 0 OR d.MerchantRefId = solranex_BulkDisputeDetailsSearch.merchantrefid)
      AND (solranex_BulkDisputeDetailsSearch.status IS NULL OR d.Status = solranex_BulkDisputeDetailsSearch.status)
    ORDER BY d.RowNum
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

-- Request-to-pay files of a merchant.
CREATE OR REPLACE FUNCTION solranex_BulkR2PMasterInsert(filename varchar DEFAULT NULL, filepath varchar DEFAULT NULL, status int DEFAULT NULL,
    createdate timestamp DEFAULT NULL, userid bigint DEFAULT NULL, merchantrefid bigint DEFAULT NULL, r2pcount int DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO BulkR2PMaster (FileName, FilePath, Status, CreateDate, UserId, MerchantRefId, R2PCount)
    VALUES (filename, filepath, status, coalesce(createdate, now()), userid, merchantrefid, coalesce(r2pcount, 0))
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkR2PMasterUpdate(id bigint DEFAULT NULL, status int DEFAULT NULL, updatedate timestamp DEFAULT NULL,
    executiontime timestamp DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE BulkR2PMaster m SET Status = solranex_BulkR2PMasterUpdate.status, UpdateDate = solranex_BulkR2PMasterUpdate.updatedate,
        ExecutionTime = solranex_BulkR2PMasterUpdate.executiontime
    WHERE m.Id = solranex_BulkR2PMasterUpdate.id
    RETURNING m.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkR2PMasterSelect(id bigint DEFAULT NULL)
RETURNS SETOF BulkR2PMaster AS $$
    SELECT * FROM BulkR2PMaster m WHERE m.Id = solranex_BulkR2PMasterSelect.id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkR2PMasterSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0, sortcol varchar DEFAULT NULL,
    sortdir varchar DEFAULT NULL, id bigint DEFAULT NULL, merchantrefid bigint DEFAULT NULL, status int DEFAULT NULL)
RETURNS TABLE (Id bigint, FileName varchar, FilePath varchar, Status int, CreateDate timestamp, UpdateDate timestamp, UserId bigint,
    MerchantRefId bigint, R2PCount int, ExecutionTime timestamp, TotalCount int) AS $$
    SELECT m.Id, m.FileName, m.FilePath, m.Status, m.CreateDate, m.UpdateDate, m.UserId, m.MerchantRefId, m.R2PCount, m.ExecutionTime,
        (count(*) OVER ())::int
    FROM BulkR2PMaster m
    WHERE (coalesce(solranex_BulkR2PMasterSearch.id, 0) = 0 OR m.Id = solranex_BulkR2PMasterSearch.id)
      AND (coalesce(solranex_BulkR2PMasterSearch.merchantrefid, 0) = 0 OR m.MerchantRefId = solranex_BulkR2PMasterSearch.merchantrefid)
      AND (solranex_BulkR2PMasterSearch.status IS NULL OR m.Status = solranex_BulkR2PMasterSearch.status)
    ORDER BY m.Id DESC
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkR2PDetailsInsert(bulkr2pmasterid bigint DEFAULT NULL, receiverid varchar DEFAULT NULL,
    transactionamount bigint DEFAULT NULL, validationmessage varchar DEFAULT NULL, recordstatus int DEFAULT NULL, rownum int DEFAULT NULL,
    createdate timestamp DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO BulkR2PDetails (BulkR2PMasterId, ReceiverId, TransactionAmount, ValidationMessage, RecordStatus, RowNum, CreateDate)
    VALUES (bulkr2pmasterid, receiverid, coalesce(transactionamount, 0), validationmessage, recordstatus, rownum, coalesce(createdate, now()))
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkR2PDetailsUpdate(id bigint DEFAULT NULL, insertionmessage varchar DEFAULT NULL, recordstatus int DEFAULT NULL,
    transactionid bigint DEFAULT NULL, updatedate timestamp DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE BulkR2PDetails d SET InsertionMessage = solranex_BulkR2PDetailsUpdate.insertionmessage,
        RecordStatus = solranex_BulkR2PDetailsUpdate.recordstatus, TransactionId = solranex_BulkR2PDetailsUpdate.transactionid,
        UpdateDate = solranex_BulkR2PDetailsUpdate.updatedate
    WHERE d.Id = solranex_BulkR2PDetailsUpdate.id
    RETURNING d.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BulkR2PDetailsSelect(bulkr2pmasterid bigint DEFAULT NULL)
RETURNS SETOF BulkR2PDetails AS $$
    SELECT * FROM BulkR2PDetails d WHERE d.BulkR2PMasterId = solranex_BulkR2PDetailsSelect.bulkr2pmasterid ORDER BY d.RowNum
$$ LANGUAGE sql;

-- A merchant's file's rows (validrecord: those that passed validation, not NotValid).
CREATE OR REPLACE FUNCTION solranex_BulkR2PDetailsSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0, sortcol varchar DEFAULT NULL,
    sortdir varchar DEFAULT NULL, bulkr2pmasterid bigint DEFAULT NULL, merchantrefid bigint DEFAULT NULL, receiverid varchar DEFAULT NULL,
    status int DEFAULT NULL, validrecord boolean DEFAULT NULL)
RETURNS TABLE (Id bigint, BulkR2PMasterId bigint, ReceiverId varchar, TransactionAmount bigint, ValidationMessage varchar, InsertionMessage varchar,
    RecordStatus int, RowNum int, TransactionId bigint, TotalCount int) AS $$
    SELECT d.Id, d.BulkR2PMasterId, d.ReceiverId, d.TransactionAmount, d.ValidationMessage, d.InsertionMessage, d.RecordStatus, d.RowNum,
        d.TransactionId, (count(*) OVER ())::int
    FROM BulkR2PDetails d JOIN BulkR2PMaster m ON m.Id = d.BulkR2PMasterId
    WHERE d.BulkR2PMasterId = solranex_BulkR2PDetailsSearch.bulkr2pmasterid
      AND (coalesce(solranex_BulkR2PDetailsSearch.merchantrefid, 0) = 0 OR m.MerchantRefId = solranex_BulkR2PDetailsSearch.merchantrefid)
      AND (nullif(solranex_BulkR2PDetailsSearch.receiverid, '') IS NULL OR d.ReceiverId = trim(solranex_BulkR2PDetailsSearch.receiverid))
      AND (solranex_BulkR2PDetailsSearch.status IS NULL OR d.RecordStatus = solranex_BulkR2PDetailsSearch.status)
      AND (NOT coalesce(validrecord, false) OR d.RecordStatus <> 1)
    ORDER BY d.RowNum
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;
