-- Procedures of SOLRANEX.DBHelper.TransactionRouteDBHelper and InstallmentBinDBHelper: a bank's card BINs routed to
-- one of its hosts, and its BINs that may pay by installments.

CREATE OR REPLACE FUNCTION solranex_TransactionRouteSelect(id bigint DEFAULT NULL)
RETURNS SETOF TransactionRoute AS $$
    SELECT * FROM TransactionRoute r
    WHERE solranex_TransactionRouteSelect.id IS NULL OR r.Id = solranex_TransactionRouteSelect.id
    ORDER BY r.Id
$$ LANGUAGE sql;

-- A route's BIN matches a card number or BIN that starts with it (a POS transaction's routing: the longest BIN first); a
-- shorter BIN searched finds the routes starting with it.
CREATE OR REPLACE FUNCTION solranex_TransactionRouteSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, bankid bigint DEFAULT NULL, hostrefid int DEFAULT NULL,
    bin varchar DEFAULT NULL, merchantrefid int DEFAULT NULL)
RETURNS TABLE (Id bigint, BankId bigint, HostRefId int, Bin varchar, BankName varchar, HostName varchar, TotalCount int) AS $$
    SELECT r.Id, r.BankId, r.HostRefId, r.Bin, b.Name, h.HostName, (count(*) OVER ())::int
    FROM TransactionRoute r JOIN Bank b ON b.Id = r.BankId LEFT JOIN Host h ON h.HostRefId = r.HostRefId
    WHERE (solranex_TransactionRouteSearch.bankid IS NULL OR r.BankId = solranex_TransactionRouteSearch.bankid)
      AND (solranex_TransactionRouteSearch.hostrefid IS NULL OR r.HostRefId = solranex_TransactionRouteSearch.hostrefid)
      AND (nullif(solranex_TransactionRouteSearch.bin, '') IS NULL OR r.Bin LIKE solranex_TransactionRouteSearch.bin || '%'
           OR solranex_TransactionRouteSearch.bin LIKE r.Bin || '%')
    ORDER BY
        CASE WHEN lower(sortdir) = 'desc' THEN NULL ELSE
            CASE lower(sortcol) WHEN 'bin' THEN r.Bin WHEN 'bankname' THEN b.Name WHEN 'hostname' THEN h.HostName END END ASC,
        CASE WHEN lower(sortdir) = 'desc' THEN
            CASE lower(sortcol) WHEN 'bin' THEN r.Bin WHEN 'bankname' THEN b.Name WHEN 'hostname' THEN h.HostName END END DESC,
        length(r.Bin) DESC, CASE WHEN lower(sortdir) = 'desc' THEN -r.Id ELSE r.Id END
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TransactionRouteInsert(bankid bigint DEFAULT NULL, hostrefid int DEFAULT NULL,
    bin varchar DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO TransactionRoute (BankId, HostRefId, Bin) VALUES (bankid, hostrefid, bin) RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TransactionRouteUpdate(id bigint DEFAULT NULL, bankid bigint DEFAULT NULL,
    hostrefid int DEFAULT NULL, bin varchar DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE TransactionRoute r
    SET BankId = solranex_TransactionRouteUpdate.bankid, HostRefId = solranex_TransactionRouteUpdate.hostrefid,
        Bin = solranex_TransactionRouteUpdate.bin
    WHERE r.Id = solranex_TransactionRouteUpdate.id
    RETURNING r.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TransactionRouteDelete(id bigint DEFAULT NULL)
RETURNS SETOF bigint AS $$
    DELETE FROM TransactionRoute r WHERE r.Id = solranex_TransactionRouteDelete.id RETURNING r.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TransactionRouteDeleteByBankIdAndHostRefId(bankid bigint DEFAULT NULL,
    hostrefid int DEFAULT NULL)
RETURNS SETOF bigint AS $$
    DELETE FROM TransactionRoute r
    WHERE r.BankId = solranex_TransactionRouteDeleteByBankIdAndHostRefId.bankid
      AND r.HostRefId = solranex_TransactionRouteDeleteByBankIdAndHostRefId.hostrefid
    RETURNING r.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_InstallmentBinSelect(id bigint DEFAULT NULL)
RETURNS SETOF InstallmentBin AS $$
    SELECT * FROM InstallmentBin i WHERE i.Id = solranex_InstallmentBinSelect.id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_InstallmentBinSelectByBin(bin varchar DEFAULT NULL, bankid bigint DEFAULT NULL)
RETURNS SETOF InstallmentBin AS $$
    SELECT * FROM InstallmentBin i
    WHERE i.Bin = solranex_InstallmentBinSelectByBin.bin
      AND (solranex_InstallmentBinSelectByBin.bankid IS NULL OR i.BankId = solranex_InstallmentBinSelectByBin.bankid)
    ORDER BY i.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_InstallmentBinSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, bankid bigint DEFAULT NULL, bin varchar DEFAULT NULL)
RETURNS TABLE (Id bigint, BankId bigint, Bin varchar, BankCode varchar, BankName varchar, TotalCount int) AS $$
    SELECT i.Id, i.BankId, i.Bin, b.Code, b.Name, (count(*) OVER ())::int
    FROM InstallmentBin i JOIN Bank b ON b.Id = i.BankId
    WHERE (solranex_InstallmentBinSearch.bankid IS NULL OR i.BankId = solranex_InstallmentBinSearch.bankid)
      AND (nullif(solranex_InstallmentBinSearch.bin, '') IS NULL OR i.Bin LIKE solranex_InstallmentBinSearch.bin || '%')
    ORDER BY
        CASE WHEN lower(sortdir) = 'desc' THEN NULL ELSE
            CASE lower(sortcol) WHEN 'bin' THEN i.Bin WHEN 'bankname' THEN b.Name WHEN 'bankcode' THEN b.Code END END ASC,
        CASE WHEN lower(sortdir) = 'desc' THEN
            CASE lower(sortcol) WHEN 'bin' THEN i.Bin WHEN 'bankname' THEN b.Name WHEN 'bankcode' THEN b.Code END END DESC,
        CASE WHEN lower(sortdir) = 'desc' THEN -i.Id ELSE i.Id END
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_InstallmentBinInsert(bankid bigint DEFAULT NULL, bin varchar DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO InstallmentBin (BankId, Bin) VALUES (bankid, bin) RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_InstallmentBinUpdate(bankid bigint DEFAULT NULL, bin varchar DEFAULT NULL,
    id bigint DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE InstallmentBin i SET BankId = solranex_InstallmentBinUpdate.bankid, Bin = solranex_InstallmentBinUpdate.bin
    WHERE i.Id = solranex_InstallmentBinUpdate.id
    RETURNING i.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_InstallmentBinDelete(id bigint DEFAULT NULL)
RETURNS SETOF bigint AS $$
    DELETE FROM InstallmentBin i WHERE i.Id = solranex_InstallmentBinDelete.id RETURNING i.Id
$$ LANGUAGE sql;
