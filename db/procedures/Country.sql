-- Procedures of CountryDBHelper (issue 23): a country by its id or ISO code, all of them when neither is given.
CREATE OR REPLACE FUNCTION solranex_CountrySelect(id int DEFAULT NULL, iso varchar DEFAULT NULL)
RETURNS SETOF Country AS $$
    SELECT * FROM Country c
    WHERE (coalesce($1, 0) = 0 OR c.Id = $1) AND ($2 IS NULL OR c.Iso = $2)
    ORDER BY c.Name
$$ LANGUAGE sql;

-- The states of merchants' addresses (StateDBHelper.GetAllState: all of them, or one by its id).
CREATE OR REPLACE FUNCTION solranex_CountryStateSelect(id bigint DEFAULT NULL)
RETURNS SETOF CountryState AS $$
    SELECT * FROM CountryState s WHERE coalesce($1, 0) = 0 OR s.Id = $1 ORDER BY s.Name
$$ LANGUAGE sql;
