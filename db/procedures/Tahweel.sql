-- Procedures of TahweelSchemeDBHelper (issue 25): a bank's Meeza Digital (Tahweel) scheme, one per bank
-- (solranex_TahweelSchemeSelectByBankId is in Bank.sql).

CREATE OR REPLACE FUNCTION solranex_TahweelSchemeInsert(cubebankid bigint DEFAULT NULL, schemeclientid varchar DEFAULT NULL,
    tahweelbankid varchar DEFAULT NULL, tahweelschemeid varchar DEFAULT NULL, tahweelschemename varchar DEFAULT NULL,
    zmkkey varchar DEFAULT NULL)
RETURNS bigint AS $$
    DELETE FROM TahweelScheme t WHERE t.CubeBankId = solranex_TahweelSchemeInsert.cubebankid;
    INSERT INTO TahweelScheme (CubeBankId, SchemeClientId, TahweelBankId, TahweelSchemeId, TahweelSchemeName, ZMKKey)
    VALUES (cubebankid, schemeclientid, tahweelbankid, tahweelschemeid, tahweelschemename, zmkkey)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TahweelSchemeUpdate(id bigint DEFAULT NULL, cubebankid bigint DEFAULT NULL,
    schemeclientid varchar DEFAULT NULL, tahweelbankid varchar DEFAULT NULL, tahweelschemeid varchar DEFAULT NULL,
    tahweelschemename varchar DEFAULT NULL, zmkkey varchar DEFAULT NULL)
RETURNS SETOF bigint AS $$
    UPDATE TahweelScheme t
    SET CubeBankId = solranex_TahweelSchemeUpdate.cubebankid, SchemeClientId = solranex_TahweelSchemeUpdate.schemeclientid,
        TahweelBankId = solranex_TahweelSchemeUpdate.tahweelbankid, TahweelSchemeId = solranex_TahweelSchemeUpdate.tahweelschemeid,
        TahweelSchemeName = solranex_TahweelSchemeUpdate.tahweelschemename, ZMKKey = solranex_TahweelSchemeUpdate.zmkkey
    WHERE t.Id = solranex_TahweelSchemeUpdate.id
    RETURNING t.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TahweelSchemeDeleteByBankId(cubebankid bigint DEFAULT NULL)
RETURNS SETOF bigint AS $$
    DELETE FROM TahweelScheme t WHERE t.CubeBankId = solranex_TahweelSchemeDeleteByBankId.cubebankid RETURNING t.Id
$$ LANGUAGE sql;
