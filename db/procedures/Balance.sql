-- Procedures of the balance audits' DB helpers (ShadowBalanceAuditDBHelper, AMSBalanceAuditDBHelper): the messages
-- written on each change of a merchant's shadow or AMS balance, of the merchants of a bank (0: all) or of one merchant.

CREATE OR REPLACE FUNCTION solranex_GetShadowBalanceAudit(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, bankid bigint DEFAULT 0, merchantrefid bigint DEFAULT NULL,
    fromdate timestamp DEFAULT NULL, todate timestamp DEFAULT NULL, methodid int DEFAULT NULL, transactiontypeid int DEFAULT NULL)
RETURNS TABLE (AuditMessage text, CreateDate timestamp, TotalCount int) AS $$
    SELECT a.AuditMessage, a.CreateDate, (count(*) OVER ())::int
    FROM ShadowBalanceAudit a JOIN Merchant m ON m.MerchantRefId = a.MerchantRefId
    WHERE (coalesce(solranex_GetShadowBalanceAudit.bankid, 0) = 0 OR m.BankId = solranex_GetShadowBalanceAudit.bankid)
      AND (coalesce(solranex_GetShadowBalanceAudit.merchantrefid, 0) = 0 OR a.MerchantRefId = solranex_GetShadowBalanceAudit.merchantrefid)
      AND (solranex_GetShadowBalanceAudit.fromdate IS NULL OR a.CreateDate >= solranex_GetShadowBalanceAudit.fromdate::date)
      AND (solranex_GetShadowBalanceAudit.todate IS NULL OR a.CreateDate < solranex_GetShadowBalanceAudit.todate::date + 1)
      AND (solranex_GetShadowBalanceAudit.methodid IS NULL OR a.MethodId = solranex_GetShadowBalanceAudit.methodid)
      AND (solranex_GetShadowBalanceAudit.transactiontypeid IS NULL OR a.TransactionTypeId = solranex_GetShadowBalanceAudit.transactiontypeid)
    ORDER BY a.CreateDate DESC, a.Id DESC
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_GetAMSBalanceAudit(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, bankid bigint DEFAULT 0, merchantrefid bigint DEFAULT NULL,
    fromdate timestamp DEFAULT NULL, todate timestamp DEFAULT NULL)
RETURNS TABLE (AuditMessage text, CreateDate timestamp, TotalCount int) AS $$
    SELECT a.AuditMessage, a.CreateDate, (count(*) OVER ())::int
    FROM AMSBalanceAudit a JOIN AMSBalance b ON b.AMSBalanceId = a.AMSBalanceId JOIN Merchant m ON m.MerchantRefId = b.MerchantRefID
    WHERE (coalesce(solranex_GetAMSBalanceAudit.bankid, 0) = 0 OR m.BankId = solranex_GetAMSBalanceAudit.bankid)
      AND (coalesce(solranex_GetAMSBalanceAudit.merchantrefid, 0) = 0 OR b.MerchantRefID = solranex_GetAMSBalanceAudit.merchantrefid)
      AND (solranex_GetAMSBalanceAudit.fromdate IS NULL OR a.CreateDate >= solranex_GetAMSBalanceAudit.fromdate::date)
      AND (solranex_GetAMSBalanceAudit.todate IS NULL OR a.CreateDate < solranex_GetAMSBalanceAudit.todate::date + 1)
    ORDER BY a.CreateDate DESC, a.AuditId DESC
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

-- A merchant's AMS balance (the merchant's dashboard): its AMSBalance row, else the sum of its AMS movements (minor
-- units); with parentid, the balances of that parent's merchants as well.
CREATE OR REPLACE FUNCTION solranex_AMSBalanceSelectByMerchantRefId(merchantrefid bigint DEFAULT NULL, parentid bigint DEFAULT NULL)
RETURNS TABLE (AMSBalanceId bigint, MerchantRefID bigint, Balance numeric, MaxBalanceLimit numeric) AS $$
    SELECT coalesce(b.AMSBalanceId, 0), m.MerchantRefId::bigint,
        coalesce(b.Balance, (SELECT sum(a.NetAmount) FROM AMSTransactions a WHERE a.MerchantRefID = m.MerchantRefId), 0),
        b.MaxBalanceLimit
    FROM Merchant m LEFT JOIN AMSBalance b ON b.MerchantRefID = m.MerchantRefId
    WHERE m.MerchantRefId = $1 OR m.MerchantParentId = $2
    ORDER BY m.MerchantRefId <> $1, m.MerchantRefId
$$ LANGUAGE sql;
