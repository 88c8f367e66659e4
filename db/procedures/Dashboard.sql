-- Procedures of SystemPrefrencesDBHelper and MerchantRequestsDBHelper that the dashboards read (issue 23): a bank's
-- system preference (what makes a merchant or terminal active; the system's when the bank has none) and the merchants'
-- requests not handled yet.

CREATE OR REPLACE FUNCTION solranex_SystemPrefrencesSelect(id int DEFAULT NULL, bankid bigint DEFAULT NULL)
RETURNS SETOF SystemPrefrences AS $$
    SELECT * FROM SystemPrefrences p
    WHERE ($1 IS NULL OR p.Id = $1) AND (p.BankId = $2 OR p.BankId IS NULL)
    ORDER BY p.BankId IS NULL, p.Id LIMIT 1
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MerchantRequestsSelectByBank(bankid bigint DEFAULT NULL)
RETURNS SETOF MerchantRequests AS $$
    SELECT r.* FROM MerchantRequests r JOIN Merchant m ON m.MerchantRefId = r.MerchantRefId
    WHERE m.BankId = $1 ORDER BY r.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MerchantRequestsSelectByMerchantRefId(merchantrefid numeric DEFAULT NULL)
RETURNS SETOF MerchantRequests AS $$
    SELECT * FROM MerchantRequests r WHERE r.MerchantRefId = $1 AND NOT coalesce(r.IsHandled, false) ORDER BY r.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MerchantRequestsSelectByMerchantBranchId(merchantbranchid bigint DEFAULT NULL)
RETURNS SETOF MerchantRequests AS $$
    SELECT * FROM MerchantRequests r WHERE r.MerchantBranchId = $1 AND NOT coalesce(r.IsHandled, false) ORDER BY r.Id
$$ LANGUAGE sql;
