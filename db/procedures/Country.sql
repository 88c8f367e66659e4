-- Procedures of CountryDBHelper (issue 23): a country by its id or ISO code, all of them when neither is given.
CREATE OR REPLACE FUNCTION solranex_CountrySelect(id int DEFAULT NULL, iso varchar DEFAULT NULL)
RETURNS SETOF Country AS $$
    SELECT * FROM Country c
    WHERE (coalesce($1, 0) = 0 OR c.Id = $1) AND ($2 IS NULL OR c.Iso = $2)
    ORDER BY c.Name
$$ LANGUAGE sql;
