-- Procedures of SOLRANEX.DBHelper.CurrencyDBHelper: the currencies (Common.DbPropertyLayer.Currency: Id is the ISO 4217
-- number, Describtion the code), one by its number or all of them (id NULL).

CREATE OR REPLACE FUNCTION solranex_CurrencySelect(id bigint DEFAULT NULL)
RETURNS TABLE (Id bigint, Describtion varchar, DescriptionAr varchar, Name varchar, DecimalPlace int) AS $$
    SELECT c.NumericCode::bigint, c.Code, c.NameAr, c.Name, c.DecimalPlace FROM Currency c
    WHERE solranex_CurrencySelect.id IS NULL OR c.NumericCode = solranex_CurrencySelect.id
    ORDER BY c.NumericCode
$$ LANGUAGE sql;
