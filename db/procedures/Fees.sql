-- Procedures of SOLRANEX.DBHelper.FeesDBHelper that read a bank's fees: Type is Common.Constants.FeesType, TypeValue
-- the fee of FeesConstants; IsSystem the system's fees of the bank (the admin's), else the bank's fees of its merchants.

CREATE OR REPLACE FUNCTION solranex_FeesSelect(id bigint DEFAULT NULL, bankid bigint DEFAULT NULL, issystem boolean DEFAULT false)
RETURNS SETOF Fees AS $$
    SELECT * FROM Fees f
    WHERE f.Id = solranex_FeesSelect.id AND f.BankId = solranex_FeesSelect.bankid AND f.IsSystem = solranex_FeesSelect.issystem
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_FeesSelectByBankId(bankid bigint DEFAULT NULL, typeid int DEFAULT NULL,
    issystem boolean DEFAULT false)
RETURNS SETOF Fees AS $$
    SELECT * FROM Fees f
    WHERE f.BankId = solranex_FeesSelectByBankId.bankid AND f.IsSystem = solranex_FeesSelectByBankId.issystem
      AND (solranex_FeesSelectByBankId.typeid IS NULL OR f.Type = solranex_FeesSelectByBankId.typeid)
    ORDER BY f.TypeValue
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_FeesSelectByBankIdTransactionType(bankid bigint DEFAULT NULL, typeid int DEFAULT NULL,
    issystem boolean DEFAULT false, typevalueid int DEFAULT NULL)
RETURNS SETOF Fees AS $$
    SELECT * FROM Fees f
    WHERE f.BankId = solranex_FeesSelectByBankIdTransactionType.bankid
      AND f.IsSystem = solranex_FeesSelectByBankIdTransactionType.issystem
      AND (solranex_FeesSelectByBankIdTransactionType.typeid IS NULL OR f.Type = solranex_FeesSelectByBankIdTransactionType.typeid)
      AND f.TypeValue = solranex_FeesSelectByBankIdTransactionType.typevalueid
$$ LANGUAGE sql;
