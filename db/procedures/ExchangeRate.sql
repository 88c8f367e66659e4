-- Procedures of SOLRANEX.DBHelper.ExchangeRateDBHelper.

CREATE OR REPLACE FUNCTION solranex_ExchangeRateSelect(id bigint DEFAULT NULL)
RETURNS SETOF ExchangeRate AS $$
    SELECT * FROM ExchangeRate e
    WHERE solranex_ExchangeRateSelect.id IS NULL OR e.Id = solranex_ExchangeRateSelect.id
    ORDER BY e.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ExchangeRateSelectByCurrencyCode(currencycode varchar DEFAULT NULL)
RETURNS SETOF ExchangeRate AS $$
    SELECT * FROM ExchangeRate e WHERE e.CurrencyCode = solranex_ExchangeRateSelectByCurrencyCode.currencycode
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ExchangeRateInsert(currencyname varchar DEFAULT NULL, currencycode varchar DEFAULT NULL,
    buy numeric DEFAULT NULL, sell numeric DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO ExchangeRate (CurrencyName, CurrencyCode, Buy, Sell)
    VALUES (currencyname, currencycode, buy, sell)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ExchangeRateUpdate(id bigint DEFAULT NULL, currencyname varchar DEFAULT NULL,
    currencycode varchar DEFAULT NULL, buy numeric DEFAULT NULL, sell numeric DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE ExchangeRate e
    SET CurrencyName = solranex_ExchangeRateUpdate.currencyname, CurrencyCode = solranex_ExchangeRateUpdate.currencycode,
        Buy = solranex_ExchangeRateUpdate.buy, Sell = solranex_ExchangeRateUpdate.sell
    WHERE e.Id = solranex_ExchangeRateUpdate.id
    RETURNING e.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ExchangeRateDelete(id bigint DEFAULT NULL)
RETURNS SETOF bigint AS $$
    DELETE FROM ExchangeRate e WHERE e.Id = solranex_ExchangeRateDelete.id RETURNING e.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ExchangeRateSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, currencycode varchar DEFAULT NULL, currencyname varchar DEFAULT NULL)
RETURNS TABLE (Id bigint, CurrencyName varchar, CurrencyCode varchar, Buy numeric, Sell numeric, TotalCount int) AS $$
    SELECT e.Id, e.CurrencyName, e.CurrencyCode, e.Buy, e.Sell, (count(*) OVER ())::int
    FROM ExchangeRate e
    WHERE (nullif(solranex_ExchangeRateSearch.currencycode, '') IS NULL OR e.CurrencyCode ILIKE '%' || solranex_ExchangeRateSearch.currencycode || '%')
      AND (nullif(solranex_ExchangeRateSearch.currencyname, '') IS NULL OR e.CurrencyName ILIKE '%' || solranex_ExchangeRateSearch.currencyname || '%')
    ORDER BY
        CASE WHEN lower(sortdir) = 'desc' THEN NULL ELSE
            CASE lower(sortcol) WHEN 'currencyname' THEN e.CurrencyName WHEN 'currencycode' THEN e.CurrencyCode END END ASC,
        CASE WHEN lower(sortdir) = 'desc' THEN
            CASE lower(sortcol) WHEN 'currencyname' THEN e.CurrencyName WHEN 'currencycode' THEN e.CurrencyCode END END DESC,
        CASE WHEN lower(sortdir) = 'desc' THEN NULL ELSE
            CASE lower(sortcol) WHEN 'buy' THEN e.Buy WHEN 'sell' THEN e.Sell END END ASC,
        CASE WHEN lower(sortdir) = 'desc' THEN
            CASE lower(sortcol) WHEN 'buy' THEN e.Buy WHEN 'sell' THEN e.Sell END END DESC,
        CASE WHEN lower(sortdir) = 'desc' THEN -e.Id ELSE e.Id END
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;
