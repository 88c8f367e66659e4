-- Procedures of HostsDBHelper read at the Cube's start (MWServer.InitMWServer loads the enabled hosts).

CREATE OR REPLACE FUNCTION solranex_HostSelectAll()
RETURNS SETOF Host AS $$
    SELECT * FROM Host ORDER BY HostRefId
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_HostSelect(hostrefid bigint DEFAULT NULL)
RETURNS SETOF Host AS $$
    SELECT * FROM Host h WHERE h.HostRefId = solranex_HostSelect.hostrefid
$$ LANGUAGE sql;
