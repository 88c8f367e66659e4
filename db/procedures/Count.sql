-- Procedures of SOLRANEX.DBHelper.CountDBHelper: queryidentifier is Framework.Definitions.CountEntities
-- (1 the bank's merchants, 2 its terminals, 3 its mVisa terminals, 4 its primary mVisa terminals).

CREATE OR REPLACE FUNCTION solranex_GetCount(queryidentifier int DEFAULT NULL, bankid bigint DEFAULT 0,
    terminaltemplateid int DEFAULT 0, digqrnodeid int DEFAULT 0, merchantrefid int DEFAULT NULL, username varchar DEFAULT NULL,
    startdate timestamp DEFAULT NULL, enddate timestamp DEFAULT NULL, terminaltypeid int DEFAULT NULL)
RETURNS TABLE (Count int) AS $$
    SELECT (CASE solranex_GetCount.queryidentifier
        WHEN 1 THEN (SELECT count(*) FROM Merchant m
                     WHERE m.BankId = solranex_GetCount.bankid AND NOT m.IsDeleted
                       AND (solranex_GetCount.merchantrefid IS NULL OR m.MerchantRefId = solranex_GetCount.merchantrefid))
        ELSE (SELECT count(*) FROM Terminal t
              WHERE t.BankId = solranex_GetCount.bankid
                AND (solranex_GetCount.terminaltypeid IS NULL OR t.TerminalTypeId = solranex_GetCount.terminaltypeid)
                AND (solranex_GetCount.queryidentifier = 2 OR (t.IsMVisa AND NOT t.SuspendmVisa)))
    END)::int
$$ LANGUAGE sql;
