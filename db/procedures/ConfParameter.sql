-- Procedures of SOLRANEX.DBHelper.ConfParamDBHelper. A search for bank 0 (none chosen) finds the parameters of every bank.

CREATE OR REPLACE FUNCTION solranex_ConfParameterSelect(id bigint DEFAULT NULL)
RETURNS SETOF ConfParameter AS $$
    SELECT * FROM ConfParameter c
    WHERE solranex_ConfParameterSelect.id IS NULL OR c.Id = solranex_ConfParameterSelect.id
    ORDER BY c.Id
$$ LANGUAGE sql;

-- id is the bank's id; 0 or NULL means the system-wide parameter.
CREATE OR REPLACE FUNCTION solranex_ConfParameterSelectByparamKey(id bigint DEFAULT NULL, paramkey varchar DEFAULT NULL)
RETURNS SETOF ConfParameter AS $$
    SELECT * FROM ConfParameter c
    WHERE c.ParamKey = solranex_ConfParameterSelectByparamKey.paramkey
      AND coalesce(c.BankId, 0) = coalesce(solranex_ConfParameterSelectByparamKey.id, 0)
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ConfParameterInsert(bankid bigint DEFAULT NULL, paramkey varchar DEFAULT NULL,
    paramvalue text DEFAULT NULL, issystem boolean DEFAULT false, isencrypted boolean DEFAULT false, description text DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO ConfParameter (BankId, ParamKey, ParamValue, IsSystem, IsEncrypted, Description)
    VALUES (bankid, paramkey, paramvalue, coalesce(issystem, false), coalesce(isencrypted, false), description)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ConfParameterUpdate(id bigint DEFAULT NULL, bankid bigint DEFAULT NULL, paramkey varchar DEFAULT NULL,
    paramvalue text DEFAULT NULL, issystem boolean DEFAULT false, isencrypted boolean DEFAULT false, description text DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE ConfParameter c
    SET BankId = solranex_ConfParameterUpdate.bankid, ParamKey = solranex_ConfParameterUpdate.paramkey,
        ParamValue = solranex_ConfParameterUpdate.paramvalue, IsSystem = coalesce(solranex_ConfParameterUpdate.issystem, false),
        IsEncrypted = coalesce(solranex_ConfParameterUpdate.isencrypted, false), Description = solranex_ConfParameterUpdate.description
    WHERE c.Id = solranex_ConfParameterUpdate.id
    RETURNING c.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ConfParameterSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, paramkey varchar DEFAULT NULL, paramvalue varchar DEFAULT NULL,
    systemconfig boolean DEFAULT NULL, bankid bigint DEFAULT NULL)
RETURNS TABLE (Id bigint, BankId bigint, ParamKey varchar, ParamValue text, IsSystem boolean, IsEncrypted boolean,
    Description text, BankName varchar, TotalCount int) AS $$
    SELECT c.Id, c.BankId, c.ParamKey, CASE WHEN c.IsEncrypted THEN NULL ELSE c.ParamValue END, c.IsSystem, c.IsEncrypted,
        c.Description, b.Name, (count(*) OVER ())::int
    FROM ConfParameter c LEFT JOIN Bank b ON b.Id = c.BankId
    WHERE (nullif(solranex_ConfParameterSearch.paramkey, '') IS NULL OR c.ParamKey ILIKE '%' || solranex_ConfParameterSearch.paramkey || '%')
      AND (nullif(solranex_ConfParameterSearch.paramvalue, '') IS NULL OR (NOT c.IsEncrypted AND c.ParamValue ILIKE '%' || solranex_ConfParameterSearch.paramvalue || '%'))
      AND (systemconfig IS NULL OR c.IsSystem = systemconfig)
      AND (coalesce(solranex_ConfParameterSearch.bankid, 0) = 0 OR c.BankId = solranex_ConfParameterSearch.bankid)
    ORDER BY
        CASE WHEN lower(sortdir) = 'desc' THEN NULL ELSE
            CASE lower(sortcol) WHEN 'paramkey' THEN c.ParamKey WHEN 'paramvalue' THEN c.ParamValue WHEN 'bankname' THEN b.Name END END ASC,
        CASE WHEN lower(sortdir) = 'desc' THEN
            CASE lower(sortcol) WHEN 'paramkey' THEN c.ParamKey WHEN 'paramvalue' THEN c.ParamValue WHEN 'bankname' THEN b.Name END END DESC,
        CASE WHEN lower(sortdir) = 'desc' THEN -c.Id ELSE c.Id END
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;
