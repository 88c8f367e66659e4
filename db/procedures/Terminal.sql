-- Procedures of SOLRANEX.DBHelper.TerminalDBHelper.

CREATE OR REPLACE FUNCTION solranex_TerminalSelectByTerminalId(terminalid numeric DEFAULT NULL)
RETURNS SETOF Terminal AS $$
    SELECT * FROM Terminal t WHERE t.TerminalId = solranex_TerminalSelectByTerminalId.terminalid AND NOT t.IsDeleted
$$ LANGUAGE sql;

-- Procedures of the terminals' DB helpers: TerminalDBHelper (above and here), TerminalMerchantDBHelper,
-- TerminalMerchantBatchDBHelper, TerminalsHeartBeatsDBHelper, ConfigurationProfilesDBHelper, InventoryTerminalDBHelper,
-- ApplicationVersionsDBHelper.

-- A terminal by node id, or (nodeid NULL) all terminals; deleted terminals are left out.
CREATE OR REPLACE FUNCTION solranex_TerminalSelect(nodeid int DEFAULT NULL)
RETURNS SETOF Terminal AS $$
    SELECT * FROM Terminal t
    WHERE (solranex_TerminalSelect.nodeid IS NULL OR t.NodeId = solranex_TerminalSelect.nodeid) AND NOT t.IsDeleted
    ORDER BY t.NodeId
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TerminalInsert(terminalid numeric DEFAULT NULL, name varchar DEFAULT NULL, bankid bigint DEFAULT NULL,
    terminaltypeid int DEFAULT NULL, terminaltemplateid int DEFAULT NULL, configurationprofile_id int DEFAULT NULL,
    applicationversionid bigint DEFAULT NULL, isupdated boolean DEFAULT NULL, lastupdate timestamp DEFAULT NULL,
    isupdatenow boolean DEFAULT NULL, updatestartdate timestamp DEFAULT NULL, updatetimefrom time DEFAULT NULL,
    updatetimeto time DEFAULT NULL, status int DEFAULT NULL, terminalemail varchar DEFAULT NULL,
    walletaccountid bigint DEFAULT NULL, deploydate timestamp DEFAULT NULL, wt_domain varchar DEFAULT NULL,
    wt_publickey text DEFAULT NULL, wt_hostrefid int DEFAULT NULL, isdeleted boolean DEFAULT NULL,
    digqrnodeid int DEFAULT NULL, iscard boolean DEFAULT NULL, istahweel boolean DEFAULT NULL,
    ismvisa boolean DEFAULT NULL, ispayondelivery boolean DEFAULT NULL, mvisaaccountid bigint DEFAULT NULL,
    suspendmvisa boolean DEFAULT NULL, suspendtahweel boolean DEFAULT NULL, acquirerterminalid varchar DEFAULT NULL,
    token varchar DEFAULT NULL, sid varchar DEFAULT NULL, allowrefund boolean DEFAULT NULL,
    lang varchar DEFAULT NULL, lat double precision DEFAULT NULL, isdefaultterminal boolean DEFAULT NULL,
    bulkterminalmasterid bigint DEFAULT NULL, yallapay boolean DEFAULT NULL, terminalgroup int DEFAULT NULL,
    enablemoto boolean DEFAULT NULL)
RETURNS int AS $$
    INSERT INTO Terminal (TerminalId, Name, BankId, TerminalTypeId, TerminalTemplateId, ConfigurationProfile_Id, ApplicationVersionId,
    IsUpdated, LastUpdate, IsUpdateNow, UpdateStartDate, UpdateTimeFrom, UpdateTimeTo, Status, TerminalEmail,
    WalletAccountId, DeployDate, WT_Domain, WT_PublicKey, WT_HostRefId, IsDeleted, DigQRNodeId, IsCard, IsTahweel,
    IsMVisa, IsPayOnDelivery, mVisaAccountId, SuspendmVisa, SuspendTahweel, AcquirerTerminalId, Token, SID,
    AllowRefund, Lang, Lat, IsDefaultTerminal, BulkTerminalMasterId, YallaPay, TerminalGroup, EnableMoto)
    VALUES (terminalid, name, bankid, terminaltypeid, terminaltemplateid, configurationprofile_id, applicationversionid,
    coalesce(isupdated, false), lastupdate, isupdatenow, updatestartdate, updatetimefrom, updatetimeto,
    coalesce(status, 0), terminalemail, walletaccountid, deploydate, wt_domain, wt_publickey, wt_hostrefid,
    coalesce(isdeleted, false), digqrnodeid, coalesce(iscard, false), coalesce(istahweel, false),
    coalesce(ismvisa, false), coalesce(ispayondelivery, false), mvisaaccountid, coalesce(suspendmvisa, false),
    coalesce(suspendtahweel, false), acquirerterminalid, token, sid, coalesce(allowrefund, false), lang, lat,
    coalesce(isdefaultterminal, false), bulkterminalmasterid, coalesce(yallapay, false), terminalgroup,
    coalesce(enablemoto, false))
    RETURNING NodeId
$$ LANGUAGE sql;

-- IsDefaultTerminal is kept (the helper's update does not carry it).
CREATE OR REPLACE FUNCTION solranex_TerminalUpdate(nodeid int DEFAULT NULL,
    terminalid numeric DEFAULT NULL, name varchar DEFAULT NULL, bankid bigint DEFAULT NULL,
    terminaltypeid int DEFAULT NULL, terminaltemplateid int DEFAULT NULL, configurationprofile_id int DEFAULT NULL,
    applicationversionid bigint DEFAULT NULL, isupdated boolean DEFAULT NULL, lastupdate timestamp DEFAULT NULL,
    isupdatenow boolean DEFAULT NULL, updatestartdate timestamp DEFAULT NULL, updatetimefrom time DEFAULT NULL,
    updatetimeto time DEFAULT NULL, status int DEFAULT NULL, terminalemail varchar DEFAULT NULL,
    walletaccountid bigint DEFAULT NULL, deploydate timestamp DEFAULT NULL, wt_domain varchar DEFAULT NULL,
    wt_publickey text DEFAULT NULL, wt_hostrefid int DEFAULT NULL, isdeleted boolean DEFAULT NULL,
    digqrnodeid int DEFAULT NULL, iscard boolean DEFAULT NULL, istahweel boolean DEFAULT NULL,
    ismvisa boolean DEFAULT NULL, ispayondelivery boolean DEFAULT NULL, mvisaaccountid bigint DEFAULT NULL,
    suspendmvisa boolean DEFAULT NULL, suspendtahweel boolean DEFAULT NULL, acquirerterminalid varchar DEFAULT NULL,
    token varchar DEFAULT NULL, sid varchar DEFAULT NULL, allowrefund boolean DEFAULT NULL,
    lang varchar DEFAULT NULL, lat double precision DEFAULT NULL, isdefaultterminal boolean DEFAULT NULL,
    bulkterminalmasterid bigint DEFAULT NULL, yallapay boolean DEFAULT NULL, terminalgroup int DEFAULT NULL,
    enablemoto boolean DEFAULT NULL)
RETURNS SETOF int AS $$
    UPDATE Terminal t
    SET TerminalId = solranex_TerminalUpdate.terminalid, Name = solranex_TerminalUpdate.name,
        BankId = solranex_TerminalUpdate.bankid, TerminalTypeId = solranex_TerminalUpdate.terminaltypeid,
        TerminalTemplateId = solranex_TerminalUpdate.terminaltemplateid,
        ConfigurationProfile_Id = solranex_TerminalUpdate.configurationprofile_id,
        ApplicationVersionId = solranex_TerminalUpdate.applicationversionid,
        IsUpdated = coalesce(solranex_TerminalUpdate.isupdated, false),
        LastUpdate = solranex_TerminalUpdate.lastupdate, IsUpdateNow = solranex_TerminalUpdate.isupdatenow,
        UpdateStartDate = solranex_TerminalUpdate.updatestartdate,
        UpdateTimeFrom = solranex_TerminalUpdate.updatetimefrom, UpdateTimeTo = solranex_TerminalUpdate.updatetimeto,
        Status = coalesce(solranex_TerminalUpdate.status, 0), TerminalEmail = solranex_TerminalUpdate.terminalemail,
        WalletAccountId = solranex_TerminalUpdate.walletaccountid, DeployDate = solranex_TerminalUpdate.deploydate,
        WT_Domain = solranex_TerminalUpdate.wt_domain, WT_PublicKey = solranex_TerminalUpdate.wt_publickey,
        WT_HostRefId = solranex_TerminalUpdate.wt_hostrefid,
        IsDeleted = coalesce(solranex_TerminalUpdate.isdeleted, false),
        DigQRNodeId = solranex_TerminalUpdate.digqrnodeid, IsCard = coalesce(solranex_TerminalUpdate.iscard, false),
        IsTahweel = coalesce(solranex_TerminalUpdate.istahweel, false),
        IsMVisa = coalesce(solranex_TerminalUpdate.ismvisa, false),
        IsPayOnDelivery = coalesce(solranex_TerminalUpdate.ispayondelivery, false),
        mVisaAccountId = solranex_TerminalUpdate.mvisaaccountid,
        SuspendmVisa = coalesce(solranex_TerminalUpdate.suspendmvisa, false),
        SuspendTahweel = coalesce(solranex_TerminalUpdate.suspendtahweel, false),
        AcquirerTerminalId = solranex_TerminalUpdate.acquirerterminalid, Token = solranex_TerminalUpdate.token,
        SID = solranex_TerminalUpdate.sid, AllowRefund = coalesce(solranex_TerminalUpdate.allowrefund, false),
        Lang = solranex_TerminalUpdate.lang, Lat = solranex_TerminalUpdate.lat,
        IsDefaultTerminal = coalesce(solranex_TerminalUpdate.isdefaultterminal, t.IsDefaultTerminal),
        BulkTerminalMasterId = solranex_TerminalUpdate.bulkterminalmasterid,
        YallaPay = coalesce(solranex_TerminalUpdate.yallapay, false),
        TerminalGroup = solranex_TerminalUpdate.terminalgroup,
        EnableMoto = coalesce(solranex_TerminalUpdate.enablemoto, false)
    WHERE t.NodeId = solranex_TerminalUpdate.nodeid
    RETURNING t.NodeId
$$ LANGUAGE sql;

-- The link of the terminal with the merchant, or (merchantrefid NULL) all the terminal's links.
CREATE OR REPLACE FUNCTION solranex_TerminalMerchantSelectByNodeId(nodeid int DEFAULT NULL, merchantrefid int DEFAULT NULL)
RETURNS SETOF TerminalMerchant AS $$
    SELECT * FROM TerminalMerchant tm
    WHERE tm.NodeId = solranex_TerminalMerchantSelectByNodeId.nodeid
      AND (solranex_TerminalMerchantSelectByNodeId.merchantrefid IS NULL
           OR tm.MerchantRefId = solranex_TerminalMerchantSelectByNodeId.merchantrefid)
    ORDER BY tm.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TerminalMerchantSelectByMerchantRefID(merchantrefid int DEFAULT NULL)
RETURNS SETOF TerminalMerchant AS $$
    SELECT * FROM TerminalMerchant tm WHERE tm.MerchantRefId = solranex_TerminalMerchantSelectByMerchantRefID.merchantrefid
    ORDER BY tm.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TerminalMerchantInsert(merchantrefid int DEFAULT NULL, nodeid int DEFAULT NULL,
    merchantbranchid bigint DEFAULT NULL, isprimary boolean DEFAULT false)
RETURNS bigint AS $$
    INSERT INTO TerminalMerchant (MerchantRefId, NodeId, MerchantBranchId, IsPrimary)
    VALUES (merchantrefid, nodeid, merchantbranchid, coalesce(isprimary, false))
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TerminalMerchantUpdate(id bigint DEFAULT NULL, merchantrefid int DEFAULT NULL,
    nodeid int DEFAULT NULL, merchantbranchid bigint DEFAULT NULL, isprimary boolean DEFAULT false)
RETURNS SETOF bigint AS $$
    UPDATE TerminalMerchant tm
    SET MerchantRefId = solranex_TerminalMerchantUpdate.merchantrefid, NodeId = solranex_TerminalMerchantUpdate.nodeid,
        MerchantBranchId = solranex_TerminalMerchantUpdate.merchantbranchid,
        IsPrimary = coalesce(solranex_TerminalMerchantUpdate.isprimary, false)
    WHERE tm.Id = solranex_TerminalMerchantUpdate.id
    RETURNING tm.Id
$$ LANGUAGE sql;

-- Batches: the current (last) batch of the merchant on the terminal, a batch by its number, and saving one (a batch of
-- the same number is updated).
CREATE OR REPLACE FUNCTION solranex_TerminalMerchantBatchSelectCurrent(merchantrefid int DEFAULT NULL, nodeid int DEFAULT NULL)
RETURNS SETOF TerminalMerchantBatch AS $$
    SELECT * FROM TerminalMerchantBatch b
    WHERE b.MerchantRefId = solranex_TerminalMerchantBatchSelectCurrent.merchantrefid
      AND b.NodeId = solranex_TerminalMerchantBatchSelectCurrent.nodeid
    ORDER BY b.BatchId DESC LIMIT 1
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TerminalMerchantBatchSelect(merchantrefid int DEFAULT NULL, nodeid int DEFAULT NULL,
    batchid numeric DEFAULT NULL)
RETURNS SETOF TerminalMerchantBatch AS $$
    SELECT * FROM TerminalMerchantBatch b
    WHERE b.MerchantRefId = solranex_TerminalMerchantBatchSelect.merchantrefid
      AND b.NodeId = solranex_TerminalMerchantBatchSelect.nodeid AND b.BatchId = solranex_TerminalMerchantBatchSelect.batchid
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TerminalMerchantBatchSave(merchantrefid int DEFAULT NULL, nodeid int DEFAULT NULL,
    batchid numeric DEFAULT NULL, status int DEFAULT 1, opendate timestamp DEFAULT NULL, closedate timestamp DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO TerminalMerchantBatch AS b (MerchantRefId, NodeId, BatchId, Status, OpenDate, CloseDate)
    VALUES (merchantrefid, nodeid, batchid, coalesce(status, 1), coalesce(opendate, now()), closedate)
    ON CONFLICT (NodeId, MerchantRefId, BatchId) DO UPDATE
    SET Status = excluded.Status, OpenDate = coalesce(b.OpenDate, excluded.OpenDate), CloseDate = excluded.CloseDate
    RETURNING b.Id
$$ LANGUAGE sql;

-- Heart beats: the helper saves a terminal's beat through the update, which records the terminal's first beat too.
CREATE OR REPLACE FUNCTION solranex_TerminalsHeartBeatsSelect(terminalnodeid int DEFAULT NULL)
RETURNS SETOF TerminalsHeartBeats AS $$
    SELECT * FROM TerminalsHeartBeats h WHERE h.TerminalNodeId = solranex_TerminalsHeartBeatsSelect.terminalnodeid
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TerminalsHeartBeatsUpdate(terminalnodeid int DEFAULT NULL, lastbeattime timestamp DEFAULT NULL)
RETURNS int AS $$
    INSERT INTO TerminalsHeartBeats AS h (TerminalNodeId, LastBeatTime) VALUES (terminalnodeid, coalesce(lastbeattime, now()))
    ON CONFLICT (TerminalNodeId) DO UPDATE SET LastBeatTime = excluded.LastBeatTime
    RETURNING h.TerminalNodeId
$$ LANGUAGE sql;

-- Configuration profiles.
CREATE OR REPLACE FUNCTION solranex_ConfigurationProfilesSelect(id int DEFAULT NULL)
RETURNS SETOF ConfigurationProfiles AS $$
    SELECT * FROM ConfigurationProfiles p WHERE p.Id = solranex_ConfigurationProfilesSelect.id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ConfigurationProfilesInsert(createddate timestamp DEFAULT NULL,
    configurationversion varchar DEFAULT NULL, lastmodifieddate timestamp DEFAULT NULL, versionmd5 varchar DEFAULT NULL,
    compressedversionmd5 varchar DEFAULT NULL)
RETURNS int AS $$
    INSERT INTO ConfigurationProfiles (CreatedDate, ConfigurationVersion, LastModifiedDate, VersionMd5, CompressedVersionMd5)
    VALUES (coalesce(createddate, now()), configurationversion, lastmodifieddate, versionmd5, compressedversionmd5)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ConfigurationProfilesUpdate(id int DEFAULT NULL, createddate timestamp DEFAULT NULL,
    configurationversion varchar DEFAULT NULL, lastmodifieddate timestamp DEFAULT NULL, versionmd5 varchar DEFAULT NULL,
    compressedversionmd5 varchar DEFAULT NULL)
RETURNS SETOF int AS $$
    UPDATE ConfigurationProfiles p
    SET CreatedDate = coalesce(solranex_ConfigurationProfilesUpdate.createddate, p.CreatedDate),
        ConfigurationVersion = solranex_ConfigurationProfilesUpdate.configurationversion,
        LastModifiedDate = coalesce(solranex_ConfigurationProfilesUpdate.lastmodifieddate, now()),
        VersionMd5 = solranex_ConfigurationProfilesUpdate.versionmd5,
        CompressedVersionMd5 = solranex_ConfigurationProfilesUpdate.compressedversionmd5
    WHERE p.Id = solranex_ConfigurationProfilesUpdate.id
    RETURNING p.Id
$$ LANGUAGE sql;

-- Inventory terminals by id or by the node they are deployed as, or (both NULL) all of them; deleted ones left out.
CREATE OR REPLACE FUNCTION solranex_InventoryTerminalSelect(terminalnodeid int DEFAULT NULL, id int DEFAULT NULL)
RETURNS SETOF InventoryTerminal AS $$
    SELECT * FROM InventoryTerminal i
    WHERE NOT i.IsDeleted
      AND (solranex_InventoryTerminalSelect.id IS NULL OR i.Id = solranex_InventoryTerminalSelect.id)
      AND (solranex_InventoryTerminalSelect.terminalnodeid IS NULL OR i.TerminalNodeId = solranex_InventoryTerminalSelect.terminalnodeid)
    ORDER BY i.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ApplicationVersionsSelect(id int DEFAULT NULL)
RETURNS SETOF ApplicationVersions AS $$
    SELECT * FROM ApplicationVersions a WHERE a.Id = solranex_ApplicationVersionsSelect.id AND NOT a.IsDeleted
$$ LANGUAGE sql;
