-- Procedures of ApplicationVersionsDBHelper (the terminals' application versions; solranex_ApplicationVersionsSelect is
-- in Terminal.sql). Deleted versions are left out.

CREATE OR REPLACE FUNCTION solranex_ApplicationVersionsSelectByBank(bankid bigint DEFAULT NULL)
RETURNS SETOF ApplicationVersions AS $$
    SELECT * FROM ApplicationVersions a WHERE a.BankId = solranex_ApplicationVersionsSelectByBank.bankid AND NOT a.IsDeleted
    ORDER BY a.Id
$$ LANGUAGE sql;

-- A page of the bank's versions (bank 0: of all banks) with the bank's name and the number of versions found.
CREATE OR REPLACE FUNCTION solranex_AppVersionSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, bankid bigint DEFAULT 0)
RETURNS TABLE (Id int, VersionNo varchar, ApplicationFile varchar, VersionGuid uuid, UploadDate timestamp,
    VersionDate timestamp, VersionMd5 varchar, IsDeleted boolean, BankId bigint, TerminalType_Id int, BankName varchar,
    TotalCount int) AS $$
    SELECT a.Id, a.VersionNo, a.ApplicationFile, a.VersionGuid, a.UploadDate, a.VersionDate, a.VersionMd5, a.IsDeleted,
        a.BankId, a.TerminalType_Id, b.Name, (count(*) OVER ())::int
    FROM ApplicationVersions a LEFT JOIN Bank b ON b.Id = a.BankId
    WHERE NOT a.IsDeleted
      AND (coalesce(solranex_AppVersionSearch.bankid, 0) = 0 OR a.BankId = solranex_AppVersionSearch.bankid)
    ORDER BY
        CASE WHEN lower(sortdir) = 'desc' THEN NULL ELSE
            CASE lower(sortcol) WHEN 'versionno' THEN a.VersionNo WHEN 'applicationfile' THEN a.ApplicationFile
                WHEN 'bankname' THEN b.Name END END ASC,
        CASE WHEN lower(sortdir) = 'desc' THEN
            CASE lower(sortcol) WHEN 'versionno' THEN a.VersionNo WHEN 'applicationfile' THEN a.ApplicationFile
                WHEN 'bankname' THEN b.Name END END DESC,
        CASE WHEN lower(sortdir) = 'desc' THEN NULL ELSE CASE WHEN lower(sortcol) = 'uploaddate' THEN a.UploadDate END END ASC,
        CASE WHEN lower(sortdir) = 'desc' THEN CASE WHEN lower(sortcol) = 'uploaddate' THEN a.UploadDate END END DESC,
        CASE WHEN lower(sortdir) = 'desc' THEN -a.Id ELSE a.Id END
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ApplicationVersionsInsert(versionno varchar DEFAULT NULL,
    applicationfile varchar DEFAULT NULL, versionguid uuid DEFAULT NULL, uploaddate timestamp DEFAULT NULL,
    versiondate timestamp DEFAULT NULL, applicationdata bytea DEFAULT NULL, versionmd5 varchar DEFAULT NULL,
    isdeleted boolean DEFAULT false, bankid bigint DEFAULT NULL, terminaltype_id int DEFAULT NULL)
RETURNS int AS $$
    INSERT INTO ApplicationVersions (VersionNo, ApplicationFile, VersionGuid, UploadDate, VersionDate, ApplicationData,
        VersionMd5, IsDeleted, BankId, TerminalType_Id)
    VALUES (versionno, applicationfile, versionguid, coalesce(uploaddate, now()), versiondate,
        applicationdata, versionmd5, coalesce(isdeleted, false), bankid, terminaltype_id)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ApplicationVersionsUpdate(id int DEFAULT NULL, versionno varchar DEFAULT NULL,
    applicationfile varchar DEFAULT NULL, versionguid uuid DEFAULT NULL, uploaddate timestamp DEFAULT NULL,
    versiondate timestamp DEFAULT NULL, applicationdata bytea DEFAULT NULL, versionmd5 varchar DEFAULT NULL,
    isdeleted boolean DEFAULT false, bankid bigint DEFAULT NULL, terminaltype_id int DEFAULT NULL)
RETURNS SETOF int AS $$
    UPDATE ApplicationVersions a
    SET VersionNo = solranex_ApplicationVersionsUpdate.versionno,
        ApplicationFile = solranex_ApplicationVersionsUpdate.applicationfile,
        VersionGuid = coalesce(solranex_ApplicationVersionsUpdate.versionguid, a.VersionGuid),
        UploadDate = coalesce(solranex_ApplicationVersionsUpdate.uploaddate, a.UploadDate),
        VersionDate = solranex_ApplicationVersionsUpdate.versiondate,
        ApplicationData = solranex_ApplicationVersionsUpdate.applicationdata,
        VersionMd5 = solranex_ApplicationVersionsUpdate.versionmd5,
        IsDeleted = coalesce(solranex_ApplicationVersionsUpdate.isdeleted, false),
        BankId = solranex_ApplicationVersionsUpdate.bankid,
        TerminalType_Id = solranex_ApplicationVersionsUpdate.terminaltype_id
    WHERE a.Id = solranex_ApplicationVersionsUpdate.id
    RETURNING a.Id
$$ LANGUAGE sql;

-- The terminal is to download the version (when its update window comes): it is marked not updated.
CREATE OR REPLACE FUNCTION solranex_AssignTerminalToAppVersion(nodeid int DEFAULT NULL, applicationversionid bigint DEFAULT NULL,
    isupdatenow boolean DEFAULT NULL, updatestartdate timestamp DEFAULT NULL, updatetimefrom time DEFAULT NULL,
    updatetimeto time DEFAULT NULL)
RETURNS SETOF int AS $$
    UPDATE Terminal t
    SET ApplicationVersionId = solranex_AssignTerminalToAppVersion.applicationversionid,
        IsUpdateNow = solranex_AssignTerminalToAppVersion.isupdatenow,
        UpdateStartDate = solranex_AssignTerminalToAppVersion.updatestartdate,
        UpdateTimeFrom = solranex_AssignTerminalToAppVersion.updatetimefrom,
        UpdateTimeTo = solranex_AssignTerminalToAppVersion.updatetimeto,
        IsUpdated = false
    WHERE t.NodeId = solranex_AssignTerminalToAppVersion.nodeid
    RETURNING t.NodeId
$$ LANGUAGE sql;
