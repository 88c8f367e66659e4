-- Procedures of HostsDBHelper read at the Cube's start (MWServer.InitMWServer loads the enabled hosts).

CREATE OR REPLACE FUNCTION solranex_HostSelectAll()
RETURNS SETOF Host AS $$
    SELECT * FROM Host ORDER BY HostRefId
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_HostSelect(hostrefid bigint DEFAULT NULL)
RETURNS SETOF Host AS $$
    SELECT * FROM Host h WHERE h.HostRefId = solranex_HostSelect.hostrefid
$$ LANGUAGE sql;

-- The host page (HostsDBHelper): hosts by HostId, a page of them by bank and kind (a gateway serves every bank: it has
-- no bank), adding (HostRefId is the next free one) and editing one, the next free HostId, and whether a bank's
-- merchants have accounts on a host.
CREATE OR REPLACE FUNCTION solranex_HostSelectByHostId(hostid bigint DEFAULT NULL)
RETURNS SETOF Host AS $$
    SELECT * FROM Host h WHERE h.HostId = solranex_HostSelectByHostId.hostid
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_HostSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, bankid bigint DEFAULT NULL, isgetway boolean DEFAULT NULL)
RETURNS TABLE (HostId bigint, HostRefId int, HostName varchar, BankId bigint, BankName varchar,
    CommunicationMessageFormatId int, CommunicationMessageFormatName varchar, ServerIP varchar, ServerPort int,
    IsSSLEnabled boolean, IsEnabled boolean, TotalCount int) AS $$
    SELECT h.HostId, h.HostRefId, h.HostName, h.BankId, b.Name, h.CommunicationMessageFormatId,
        coalesce(f.Name, h.CommunicationMessageFormatName), h.ServerIP, h.ServerPort, h.IsSSLEnabled, h.IsEnabled,
        (count(*) OVER ())::int
    FROM Host h LEFT JOIN Bank b ON b.Id = h.BankId LEFT JOIN CommunicationMessageFormat f ON f.Id = h.CommunicationMessageFormatId
    WHERE (coalesce(solranex_HostSearch.bankid, 0) = 0 OR h.BankId = solranex_HostSearch.bankid)
      AND (solranex_HostSearch.isgetway IS NULL OR (h.BankId IS NULL) = solranex_HostSearch.isgetway)
    ORDER BY
        CASE WHEN lower(sortdir) = 'desc' THEN NULL ELSE
            CASE lower(sortcol) WHEN 'hostname' THEN h.HostName WHEN 'bankname' THEN b.Name WHEN 'serverip' THEN h.ServerIP END END ASC,
        CASE WHEN lower(sortdir) = 'desc' THEN
            CASE lower(sortcol) WHEN 'hostname' THEN h.HostName WHEN 'bankname' THEN b.Name WHEN 'serverip' THEN h.ServerIP END END DESC,
        CASE WHEN lower(sortdir) = 'desc' THEN -h.HostId ELSE h.HostId END
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_HostInsert(hostid bigint DEFAULT NULL, hostname varchar DEFAULT NULL,
    bankid bigint DEFAULT NULL, communicationmessageformatid int DEFAULT NULL, communcationmessagetypeid int DEFAULT NULL,
    serverip varchar DEFAULT NULL, serverport int DEFAULT 0, issslenabled boolean DEFAULT false, sslcertcontent bytea DEFAULT NULL,
    sslcertfile varchar DEFAULT NULL, ismaster boolean DEFAULT false, isenabled boolean DEFAULT true,
    ismigsenabled boolean DEFAULT false, manualcheckstatus boolean DEFAULT false, momopaysmsversion int DEFAULT 0,
    momopaytargetenvironment varchar DEFAULT NULL, correlationid varchar DEFAULT NULL, messagelengthheadersize int DEFAULT NULL,
    connectiontimeout int DEFAULT NULL, readtimeout int DEFAULT NULL, writetimeout int DEFAULT NULL,
    apiuserid varchar DEFAULT NULL, apiuserpassword varchar DEFAULT NULL, clientid varchar DEFAULT NULL,
    clientsecret varchar DEFAULT NULL, countrycode varchar DEFAULT NULL, subscriptionkey varchar DEFAULT NULL)
RETURNS int AS $$
    INSERT INTO Host (HostId, HostRefId, HostName, BankId, CommunicationMessageFormatId, CommunicationMessageFormatName,
        CommuncationMessageTypeId, ServerIP, ServerPort, IsSSLEnabled, SslCertContent, SslCertFile, IsMaster, IsEnabled,
        IsMiGSEnabled, ManualCheckStatus, MomoPaySMSVersion, MoMoPayTargetEnvironment, CorrelationId, MessageLengthHeaderSize,
        ConnectionTimeout, ReadTimeout, WriteTimeout, APIUserId, APIUserPassword, ClientId, ClientSecret, CountryCode, SubscriptionKey)
    VALUES (hostid, (SELECT coalesce(max(HostRefId), 0) + 1 FROM Host), hostname, bankid, communicationmessageformatid,
        (SELECT f.Name FROM CommunicationMessageFormat f WHERE f.Id = communicationmessageformatid), communcationmessagetypeid,
        serverip, coalesce(serverport, 0), coalesce(issslenabled, false), sslcertcontent, sslcertfile, coalesce(ismaster, false),
        coalesce(isenabled, true), coalesce(ismigsenabled, false), coalesce(manualcheckstatus, false), coalesce(momopaysmsversion, 0),
        momopaytargetenvironment, correlationid, messagelengthheadersize, connectiontimeout, readtimeout, writetimeout, apiuserid,
        apiuserpassword, clientid, clientsecret, countrycode, subscriptionkey)
    RETURNING HostRefId
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_HostUpdate(hostrefid int DEFAULT NULL, hostid bigint DEFAULT NULL,
    hostname varchar DEFAULT NULL, bankid bigint DEFAULT NULL, communicationmessageformatid int DEFAULT NULL,
    communcationmessagetypeid int DEFAULT NULL, serverip varchar DEFAULT NULL, serverport int DEFAULT 0,
    issslenabled boolean DEFAULT false, sslcertcontent bytea DEFAULT NULL, sslcertfile varchar DEFAULT NULL,
    ismaster boolean DEFAULT false, isenabled boolean DEFAULT true, ismigsenabled boolean DEFAULT false,
    manualcheckstatus boolean DEFAULT false, momopaysmsversion int DEFAULT 0, momopaytargetenvironment varchar DEFAULT NULL,
    correlationid varchar DEFAULT NULL, messagelengthheadersize int DEFAULT NULL, connectiontimeout int DEFAULT NULL,
    readtimeout int DEFAULT NULL, writetimeout int DEFAULT NULL, apiuserid varchar DEFAULT NULL,
    apiuserpassword varchar DEFAULT NULL, clientid varchar DEFAULT NULL, clientsecret varchar DEFAULT NULL,
    countrycode varchar DEFAULT NULL, subscriptionkey varchar DEFAULT NULL)
RETURNS int AS $$
    UPDATE Host h
    SET HostId = coalesce(solranex_HostUpdate.hostid, h.HostId), HostName = solranex_HostUpdate.hostname,
        BankId = solranex_HostUpdate.bankid, CommunicationMessageFormatId = solranex_HostUpdate.communicationmessageformatid,
        CommunicationMessageFormatName = (SELECT f.Name FROM CommunicationMessageFormat f
                                          WHERE f.Id = solranex_HostUpdate.communicationmessageformatid),
        CommuncationMessageTypeId = solranex_HostUpdate.communcationmessagetypeid, ServerIP = solranex_HostUpdate.serverip,
        ServerPort = coalesce(solranex_HostUpdate.serverport, 0), IsSSLEnabled = coalesce(solranex_HostUpdate.issslenabled, false),
        SslCertContent = solranex_HostUpdate.sslcertcontent, SslCertFile = solranex_HostUpdate.sslcertfile,
        IsMaster = coalesce(solranex_HostUpdate.ismaster, false), IsEnabled = coalesce(solranex_HostUpdate.isenabled, true),
        IsMiGSEnabled = coalesce(solranex_HostUpdate.ismigsenabled, false),
        ManualCheckStatus = coalesce(solranex_HostUpdate.manualcheckstatus, false),
        MomoPaySMSVersion = coalesce(solranex_HostUpdate.momopaysmsversion, 0),
        MoMoPayTargetEnvironment = solranex_HostUpdate.momopaytargetenvironment, CorrelationId = solranex_HostUpdate.correlationid,
        MessageLengthHeaderSize = solranex_HostUpdate.messagelengthheadersize, ConnectionTimeout = solranex_HostUpdate.connectiontimeout,
        ReadTimeout = solranex_HostUpdate.readtimeout, WriteTimeout = solranex_HostUpdate.writetimeout,
        APIUserId = solranex_HostUpdate.apiuserid, APIUserPassword = solranex_HostUpdate.apiuserpassword,
        ClientId = solranex_HostUpdate.clientid, ClientSecret = solranex_HostUpdate.clientsecret,
        CountryCode = solranex_HostUpdate.countrycode, SubscriptionKey = solranex_HostUpdate.subscriptionkey
    WHERE h.HostRefId = solranex_HostUpdate.hostrefid
    RETURNING h.HostRefId
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_HostGetAvailableHostId()
RETURNS int AS $$
    SELECT (coalesce(max(HostId), 0) + 1)::int FROM Host
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_HostValidateWithMerchant(bankid bigint DEFAULT NULL, hostrefid int DEFAULT NULL)
RETURNS boolean AS $$
    SELECT EXISTS (SELECT 1 FROM MPGSAccount a JOIN BankHost bh ON bh.Id = a.BankHostId
                   WHERE NOT a.IsDeleted AND bh.BankId = solranex_HostValidateWithMerchant.bankid
                     AND bh.HostRefId = solranex_HostValidateWithMerchant.hostrefid)
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_HostBINSelectByHostRefId(hostrefid int DEFAULT NULL)
RETURNS SETOF HostBIN AS $$
    SELECT * FROM HostBIN b WHERE b.HostRefId = solranex_HostBINSelectByHostRefId.hostrefid ORDER BY b.BIN
$$ LANGUAGE sql;

-- The first host record of a message format (HostsDBHelper.GetHostMasterByMessageFormat).
CREATE OR REPLACE FUNCTION solranex_HostMasterSelectByMessageFormat(communicationmessageformatid int DEFAULT NULL)
RETURNS TABLE (HostRefId int, HostName varchar, CommunicationMessageFormatId int) AS $$
    SELECT h.HostRefId, h.HostName, h.CommunicationMessageFormatId FROM Host h
    WHERE h.CommunicationMessageFormatId = $1 ORDER BY h.HostRefId LIMIT 1
$$ LANGUAGE sql;
