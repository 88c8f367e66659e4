-- Procedures of SOLRANEX.DBHelper.TransactionRouteDBHelper read on a POS transaction: the hosts a card's BIN is routed to.

-- The routes of the bank (or of any bank), of a host, whose BIN starts the given card BIN (the longest first), a page of
-- them with the total count.
CREATE OR REPLACE FUNCTION solranex_TransactionRouteSearch(displaylength int DEFAULT NULL, displaystart int DEFAULT NULL,
    sortcol int DEFAULT NULL, sortdir varchar DEFAULT NULL, bankid bigint DEFAULT NULL, hostrefid int DEFAULT NULL,
    bin varchar DEFAULT NULL, merchantrefid int DEFAULT NULL)
RETURNS TABLE (Id bigint, BankId bigint, HostRefId int, Bin varchar, TotalCount int) AS $$
    SELECT r.Id, r.BankId, r.HostRefId, r.Bin, (count(*) OVER ())::int
    FROM TransactionRoute r
    WHERE (solranex_TransactionRouteSearch.bankid IS NULL OR r.BankId = solranex_TransactionRouteSearch.bankid)
      AND (solranex_TransactionRouteSearch.hostrefid IS NULL OR r.HostRefId = solranex_TransactionRouteSearch.hostrefid)
      AND (solranex_TransactionRouteSearch.bin IS NULL OR solranex_TransactionRouteSearch.bin LIKE r.Bin || '%')
    ORDER BY length(r.Bin) DESC, r.Id
    OFFSET coalesce(solranex_TransactionRouteSearch.displaystart, 0) LIMIT coalesce(solranex_TransactionRouteSearch.displaylength, 2147483647)
$$ LANGUAGE sql;
