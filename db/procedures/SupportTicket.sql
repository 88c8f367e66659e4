-- Procedures of MerchantRequestsDBHelper and MerchantRequestMessageDBHelper (issue 25): the support tickets merchants
-- open (MerchantRequests) and the messages of each. A ticket's bank is its merchant's, else its terminal's.

CREATE OR REPLACE FUNCTION solranex_MerchantRequestSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, bankid bigint DEFAULT NULL, ticketnumber varchar DEFAULT NULL,
    serveritytype int DEFAULT NULL, merchantrefid bigint DEFAULT NULL, terminalnodeid bigint DEFAULT NULL,
    problemtypeid int DEFAULT NULL, datefrom timestamp DEFAULT NULL, dateto timestamp DEFAULT NULL, isclosed boolean DEFAULT NULL,
    merchantbranchid bigint DEFAULT NULL, creatorid bigint DEFAULT NULL)
RETURNS TABLE (Id bigint, RequestTypeId int, RequestDateTime timestamp, MerchantRefId bigint, MerchantBranchId bigint,
    IsHandled boolean, Details text, CloseDate timestamp, ClosedBy varchar, Comments text, TerminalNodeId bigint,
    SeverityTypeId int, CreatorId bigint, BankId bigint, TotalCount int) AS $$
    SELECT r.Id, r.RequestTypeId, r.RequestDateTime, r.MerchantRefId, r.MerchantBranchId, r.IsHandled, r.Details, r.CloseDate,
        r.ClosedBy, r.Comments, r.TerminalNodeId, r.SeverityTypeId, r.CreatorId, coalesce(m.BankId, t.BankId), (count(*) OVER ())::int
    FROM MerchantRequests r
    LEFT JOIN Merchant m ON m.MerchantRefId = r.MerchantRefId
    LEFT JOIN Terminal t ON t.NodeId = r.TerminalNodeId
    WHERE (coalesce(solranex_MerchantRequestSearch.bankid, 0) = 0 OR coalesce(m.BankId, t.BankId) = solranex_MerchantRequestSearch.bankid)
      AND (nullif(trim(solranex_MerchantRequestSearch.ticketnumber), '') IS NULL OR r.Id::varchar = trim(solranex_MerchantRequestSearch.ticketnumber))
      AND (coalesce(solranex_MerchantRequestSearch.serveritytype, 0) = 0 OR r.SeverityTypeId = solranex_MerchantRequestSearch.serveritytype)
      AND (coalesce(solranex_MerchantRequestSearch.merchantrefid, 0) = 0 OR r.MerchantRefId = solranex_MerchantRequestSearch.merchantrefid)
      AND (coalesce(solranex_MerchantRequestSearch.terminalnodeid, 0) = 0 OR r.TerminalNodeId = solranex_MerchantRequestSearch.terminalnodeid)
      AND (coalesce(solranex_MerchantRequestSearch.problemtypeid, 0) = 0 OR r.RequestTypeId = solranex_MerchantRequestSearch.problemtypeid)
      AND (solranex_MerchantRequestSearch.datefrom IS NULL OR r.RequestDateTime >= solranex_MerchantRequestSearch.datefrom)
      AND (solranex_MerchantRequestSearch.dateto IS NULL OR r.RequestDateTime < solranex_MerchantRequestSearch.dateto + interval '1 day')
      AND (solranex_MerchantRequestSearch.isclosed IS NULL OR coalesce(r.IsHandled, false) = solranex_MerchantRequestSearch.isclosed)
      AND (coalesce(solranex_MerchantRequestSearch.merchantbranchid, 0) = 0 OR r.MerchantBranchId = solranex_MerchantRequestSearch.merchantbranchid)
      AND (coalesce(solranex_MerchantRequestSearch.creatorid, 0) = 0 OR r.CreatorId = solranex_MerchantRequestSearch.creatorid)
    ORDER BY r.Id DESC
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MerchantRequestsSelect(id bigint DEFAULT NULL)
RETURNS TABLE (Id bigint, RequestTypeId int, RequestDateTime timestamp, MerchantRefId bigint, MerchantBranchId bigint,
    IsHandled boolean, Details text, CloseDate timestamp, ClosedBy varchar, Comments text, TerminalNodeId bigint,
    SeverityTypeId int, CreatorId bigint, BankId bigint, TotalCount int) AS $$
    SELECT * FROM solranex_MerchantRequestSearch(0, 0, NULL, NULL, NULL, solranex_MerchantRequestsSelect.id::varchar)
    WHERE solranex_MerchantRequestsSelect.id IS NOT NULL
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MerchantRequestsInsert(requesttypeid int DEFAULT NULL, requestdatetime timestamp DEFAULT NULL,
    merchantrefid bigint DEFAULT NULL, ishandled boolean DEFAULT NULL, details text DEFAULT NULL, closedate timestamp DEFAULT NULL,
    closedby varchar DEFAULT NULL, comments text DEFAULT NULL, terminalnodeid bigint DEFAULT NULL, severitytypeid int DEFAULT NULL,
    creatorid bigint DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO MerchantRequests (RequestTypeId, RequestDateTime, MerchantRefId, IsHandled, Details, CloseDate, ClosedBy, Comments,
        TerminalNodeId, SeverityTypeId, CreatorId)
    VALUES (requesttypeid, coalesce(requestdatetime, now()), nullif(merchantrefid, 0), coalesce(ishandled, false), details, closedate,
        closedby, comments, nullif(terminalnodeid, 0), severitytypeid, creatorid)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MerchantRequestsUpdate(id bigint DEFAULT NULL, requesttypeid int DEFAULT NULL,
    requestdatetime timestamp DEFAULT NULL, merchantrefid bigint DEFAULT NULL, ishandled boolean DEFAULT NULL, details text DEFAULT NULL,
    closedate timestamp DEFAULT NULL, closedby varchar DEFAULT NULL, comments text DEFAULT NULL, terminalnodeid bigint DEFAULT NULL,
    severitytypeid int DEFAULT NULL, creatorid bigint DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE MerchantRequests r
    SET RequestTypeId = solranex_MerchantRequestsUpdate.requesttypeid, RequestDateTime = solranex_MerchantRequestsUpdate.requestdatetime,
        MerchantRefId = nullif(solranex_MerchantRequestsUpdate.merchantrefid, 0), IsHandled = solranex_MerchantRequestsUpdate.ishandled,
        Details = solranex_MerchantRequestsUpdate.details, CloseDate = solranex_MerchantRequestsUpdate.closedate,
        ClosedBy = solranex_MerchantRequestsUpdate.closedby, Comments = solranex_MerchantRequestsUpdate.comments,
        TerminalNodeId = nullif(solranex_MerchantRequestsUpdate.terminalnodeid, 0), SeverityTypeId = solranex_MerchantRequestsUpdate.severitytypeid,
        CreatorId = solranex_MerchantRequestsUpdate.creatorid
    WHERE r.Id = solranex_MerchantRequestsUpdate.id
    RETURNING r.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MerchantRequestMessageSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, requestid bigint DEFAULT NULL)
RETURNS TABLE (Id bigint, MessageDetails text, MessageDate timestamp, UserId int, MerchantRequestId bigint, TotalCount int) AS $$
    SELECT m.Id, m.MessageDetails, m.MessageDate, m.UserId, m.MerchantRequestId, (count(*) OVER ())::int
    FROM MerchantRequestMessage m
    WHERE m.MerchantRequestId = solranex_MerchantRequestMessageSearch.requestid
    ORDER BY m.Id
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MerchantRequestMessageInsert(messagedetails text DEFAULT NULL, messagedate timestamp DEFAULT NULL,
    userid int DEFAULT NULL, merchantrequestid bigint DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO MerchantRequestMessage (MessageDetails, MessageDate, UserId, MerchantRequestId)
    VALUES (messagedetails, coalesce(messagedate, now()), userid, merchantrequestid)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MerchantRequestMessageUpdate(id bigint DEFAULT NULL, messagedetails text DEFAULT NULL,
    messagedate timestamp DEFAULT NULL, userid int DEFAULT NULL, merchantrequestid bigint DEFAULT NULL)
RETURNS SETOF bigint AS $$
    UPDATE MerchantRequestMessage m SET MessageDetails = $2, MessageDate = coalesce($3, m.MessageDate), UserId = $4,
        MerchantRequestId = $5
    WHERE m.Id = $1
    RETURNING m.Id
$$ LANGUAGE sql;
