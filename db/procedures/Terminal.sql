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

-- A version by id, or (id NULL) all of them.
CREATE OR REPLACE FUNCTION solranex_ApplicationVersionsSelect(id int DEFAULT NULL)
RETURNS SETOF ApplicationVersions AS $$
    SELECT * FROM ApplicationVersions a
    WHERE (solranex_ApplicationVersionsSelect.id IS NULL OR a.Id = solranex_ApplicationVersionsSelect.id) AND NOT a.IsDeleted
    ORDER BY a.Id
$$ LANGUAGE sql;

-- issue 15: the terminals' portal pages (search, deploy, edit), templates, configuration profiles, files and history.

CREATE OR REPLACE FUNCTION solranex_GetMaxTerminalId()
RETURNS numeric AS $$
    SELECT coalesce(max(t.TerminalId), 10000000) FROM Terminal t
$$ LANGUAGE sql;

-- The bank's (not deleted) terminal of that acquirer terminal id (bank 0: a terminal of no bank).
CREATE OR REPLACE FUNCTION solranex_GetTerminalByAcquirerTerminalId(acquirerterminalid varchar DEFAULT NULL, bankid bigint DEFAULT NULL)
RETURNS SETOF Terminal AS $$
    SELECT * FROM Terminal t
    WHERE t.AcquirerTerminalId = solranex_GetTerminalByAcquirerTerminalId.acquirerterminalid
      AND t.BankId IS NOT DISTINCT FROM nullif(solranex_GetTerminalByAcquirerTerminalId.bankid, 0) AND NOT t.IsDeleted
    ORDER BY t.NodeId LIMIT 1
$$ LANGUAGE sql;

-- The web (e-commerce) terminal paired with the digital QR terminal.
CREATE OR REPLACE FUNCTION solranex_GetTerminalByQRNodeId(qrnodeid int DEFAULT NULL)
RETURNS SETOF Terminal AS $$
    SELECT * FROM Terminal t WHERE t.DigQRNodeId = solranex_GetTerminalByQRNodeId.qrnodeid AND t.TerminalTypeId = 103 AND NOT t.IsDeleted
    ORDER BY t.NodeId LIMIT 1
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION SOLRANEX_TerminalSelectByBank(bankid bigint DEFAULT NULL)
RETURNS SETOF Terminal AS $$
    SELECT * FROM Terminal t WHERE t.BankId = SOLRANEX_TerminalSelectByBank.bankid AND NOT t.IsDeleted ORDER BY t.NodeId
$$ LANGUAGE sql;

-- The bank's terminals whose type is (or is not) kept in the inventory: the hardware terminals.
CREATE OR REPLACE FUNCTION SOLRANEX_TerminalSelectByBankAndInvetoryAllowed(bankid bigint DEFAULT NULL, invetoryallowed boolean DEFAULT NULL)
RETURNS SETOF Terminal AS $$
    SELECT t.* FROM Terminal t JOIN TerminalType tt ON tt.Id = t.TerminalTypeId
    WHERE t.BankId = SOLRANEX_TerminalSelectByBankAndInvetoryAllowed.bankid AND NOT t.IsDeleted
      AND coalesce(tt.InvetoryAllowed, false) = coalesce(SOLRANEX_TerminalSelectByBankAndInvetoryAllowed.invetoryallowed, false)
    ORDER BY t.NodeId
$$ LANGUAGE sql;

-- The terminals page: filters on the terminal, its merchants (ref id, branch, acquirer merchant id, aggregator) and its
-- inventory serial; "creation" is the deploy date.
CREATE OR REPLACE FUNCTION solranex_TerminalSearch_Grid(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, bankid bigint DEFAULT NULL, isupdated boolean DEFAULT NULL,
    merchantrefid bigint DEFAULT NULL, appversionid int DEFAULT NULL, terminalserial varchar DEFAULT NULL,
    nodeid bigint DEFAULT NULL, terminalid bigint DEFAULT NULL, lastupdate timestamp DEFAULT NULL,
    acquirerid varchar DEFAULT NULL, merchantbranchid bigint DEFAULT NULL, terminaltypeid int DEFAULT NULL,
    aggregatorid bigint DEFAULT NULL, terminalname varchar DEFAULT NULL, bulkterminalmasterid bigint DEFAULT NULL,
    creationdatefrom timestamp DEFAULT NULL, creationdateto timestamp DEFAULT NULL)
RETURNS TABLE (NodeId int, TerminalId numeric, Name varchar, BankId bigint, TerminalTypeId int, TerminalTemplateId int,
    ConfigurationProfile_Id int, Status int, IsUpdated boolean, LastUpdate timestamp, DeployDate timestamp,
    AcquirerTerminalId varchar, TotalCount int) AS $$
    SELECT t.NodeId, t.TerminalId, t.Name, t.BankId, t.TerminalTypeId, t.TerminalTemplateId, t.ConfigurationProfile_Id, t.Status,
           t.IsUpdated, t.LastUpdate, t.DeployDate, t.AcquirerTerminalId, (count(*) OVER ())::int
    FROM Terminal t
    WHERE NOT t.IsDeleted
      AND (solranex_TerminalSearch_Grid.bankid IS NULL OR t.BankId = solranex_TerminalSearch_Grid.bankid)
      AND (solranex_TerminalSearch_Grid.isupdated IS NULL OR t.IsUpdated = solranex_TerminalSearch_Grid.isupdated)
      AND (solranex_TerminalSearch_Grid.appversionid IS NULL OR t.ApplicationVersionId = solranex_TerminalSearch_Grid.appversionid)
      AND (solranex_TerminalSearch_Grid.nodeid IS NULL OR t.NodeId = solranex_TerminalSearch_Grid.nodeid)
      AND (solranex_TerminalSearch_Grid.terminalid IS NULL OR t.TerminalId = solranex_TerminalSearch_Grid.terminalid)
      AND (solranex_TerminalSearch_Grid.lastupdate IS NULL OR t.LastUpdate::date = solranex_TerminalSearch_Grid.lastupdate::date)
      AND (solranex_TerminalSearch_Grid.terminaltypeid IS NULL OR t.TerminalTypeId = solranex_TerminalSearch_Grid.terminaltypeid)
      AND (nullif(solranex_TerminalSearch_Grid.terminalname, '') IS NULL OR t.Name ILIKE '%' || solranex_TerminalSearch_Grid.terminalname || '%')
      AND (solranex_TerminalSearch_Grid.bulkterminalmasterid IS NULL OR t.BulkTerminalMasterId = solranex_TerminalSearch_Grid.bulkterminalmasterid)
      AND (solranex_TerminalSearch_Grid.creationdatefrom IS NULL OR t.DeployDate >= solranex_TerminalSearch_Grid.creationdatefrom::date)
      AND (solranex_TerminalSearch_Grid.creationdateto IS NULL OR t.DeployDate < solranex_TerminalSearch_Grid.creationdateto::date + 1)
      AND (nullif(solranex_TerminalSearch_Grid.terminalserial, '') IS NULL OR EXISTS (SELECT 1 FROM InventoryTerminal i
           WHERE i.TerminalNodeId = t.NodeId AND NOT i.IsDeleted AND i.SerialNumber ILIKE '%' || solranex_TerminalSearch_Grid.terminalserial || '%'))
      AND (solranex_TerminalSearch_Grid.merchantrefid IS NULL AND solranex_TerminalSearch_Grid.merchantbranchid IS NULL
           AND nullif(solranex_TerminalSearch_Grid.acquirerid, '') IS NULL AND solranex_TerminalSearch_Grid.aggregatorid IS NULL
           OR EXISTS (SELECT 1 FROM TerminalMerchant tm JOIN Merchant m ON m.MerchantRefId = tm.MerchantRefId
               WHERE tm.NodeId = t.NodeId
                 AND (solranex_TerminalSearch_Grid.merchantrefid IS NULL OR tm.MerchantRefId = solranex_TerminalSearch_Grid.merchantrefid)
                 AND (solranex_TerminalSearch_Grid.merchantbranchid IS NULL OR tm.MerchantBranchId = solranex_TerminalSearch_Grid.merchantbranchid)
                 AND (nullif(solranex_TerminalSearch_Grid.acquirerid, '') IS NULL OR m.AcquirerId = solranex_TerminalSearch_Grid.acquirerid)
                 AND (solranex_TerminalSearch_Grid.aggregatorid IS NULL OR m.AggregatorId = solranex_TerminalSearch_Grid.aggregatorid
                      OR m.MerchantRefId = solranex_TerminalSearch_Grid.aggregatorid)))
    ORDER BY
        CASE WHEN lower(sortdir) = 'desc' THEN NULL ELSE CASE lower(sortcol) WHEN 'name' THEN t.Name END END ASC,
        CASE WHEN lower(sortdir) = 'desc' THEN CASE lower(sortcol) WHEN 'name' THEN t.Name END END DESC,
        CASE WHEN lower(sortdir) = 'desc' THEN NULL ELSE CASE lower(sortcol) WHEN 'terminalid' THEN t.TerminalId END END ASC,
        CASE WHEN lower(sortdir) = 'desc' THEN CASE lower(sortcol) WHEN 'terminalid' THEN t.TerminalId END END DESC,
        CASE WHEN lower(sortdir) = 'desc' THEN -t.NodeId ELSE t.NodeId END
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_DeleteTerminalMerchant(id bigint DEFAULT NULL)
RETURNS void AS $$
    DELETE FROM TerminalMerchant tm WHERE tm.Id = solranex_DeleteTerminalMerchant.id
$$ LANGUAGE sql;

-- Templates. A template by id, or (id NULL) the one of the configuration profile.
CREATE OR REPLACE FUNCTION solranex_TerminalTemplateSelect(id int DEFAULT NULL, confprofileid int DEFAULT NULL)
RETURNS SETOF TerminalTemplate AS $$
    SELECT * FROM TerminalTemplate tt
    WHERE (solranex_TerminalTemplateSelect.id IS NULL OR tt.Id = solranex_TerminalTemplateSelect.id)
      AND (solranex_TerminalTemplateSelect.confprofileid IS NULL OR tt.ConfigurationProfile_Id = solranex_TerminalTemplateSelect.confprofileid)
      AND NOT tt.IsDeleted
    ORDER BY tt.Id LIMIT 1
$$ LANGUAGE sql;

-- The default template of the terminal type.
CREATE OR REPLACE FUNCTION solranex_TerminalDefaultTemplateSelect(id int DEFAULT NULL)
RETURNS SETOF TerminalTemplate AS $$
    SELECT tt.* FROM TerminalType ty JOIN TerminalTemplate tt ON tt.Id = ty.TerminalTemplate_Id
    WHERE ty.Id = solranex_TerminalDefaultTemplateSelect.id AND NOT tt.IsDeleted
$$ LANGUAGE sql;

-- Another (not deleted) template of the same name.
CREATE OR REPLACE FUNCTION solranex_TerminalTemplateCheckExists(id int DEFAULT NULL, templatename varchar DEFAULT NULL)
RETURNS SETOF TerminalTemplate AS $$
    SELECT * FROM TerminalTemplate tt
    WHERE lower(tt.TemplateName) = lower(solranex_TerminalTemplateCheckExists.templatename)
      AND tt.Id <> coalesce(solranex_TerminalTemplateCheckExists.id, 0) AND NOT tt.IsDeleted
    LIMIT 1
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TerminalTemplateSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, bankid bigint DEFAULT NULL, terminaltypeid int DEFAULT NULL)
RETURNS TABLE (Id int, TemplateName varchar, ConfigurationProfile_Id int, IsDeleted boolean, BankId bigint,
    TerminalType_Id int, TerminalsCount int, TotalCount int) AS $$
    SELECT tt.Id, tt.TemplateName, tt.ConfigurationProfile_Id, tt.IsDeleted, tt.BankId, tt.TerminalType_Id, (SELECT count(*) FROM TerminalAssignedTemplates a JOIN Terminal t ON t.NodeId = a.TerminalNodeId
                  WHERE a.TerminalTemplateId = tt.Id AND NOT t.IsDeleted)::int,
           (count(*) OVER ())::int
    FROM TerminalTemplate tt
    WHERE NOT tt.IsDeleted
      AND (solranex_TerminalTemplateSearch.bankid IS NULL OR tt.BankId = solranex_TerminalTemplateSearch.bankid)
      AND (solranex_TerminalTemplateSearch.terminaltypeid IS NULL OR tt.TerminalType_Id = solranex_TerminalTemplateSearch.terminaltypeid)
    ORDER BY
        CASE WHEN lower(sortcol) = 'templatename' AND lower(sortdir) = 'desc' THEN tt.TemplateName END DESC,
        CASE WHEN lower(sortcol) = 'templatename' THEN tt.TemplateName END ASC,
        tt.Id
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TerminalTemplateInsert(templatename varchar DEFAULT NULL, configurationprofile_id int DEFAULT NULL,
    isdeleted boolean DEFAULT false, bankid bigint DEFAULT NULL, terminaltype_id int DEFAULT NULL)
RETURNS int AS $$
    INSERT INTO TerminalTemplate (TemplateName, ConfigurationProfile_Id, IsDeleted, BankId, TerminalType_Id)
    VALUES (templatename, configurationprofile_id, coalesce(isdeleted, false), bankid, terminaltype_id)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TerminalTemplateUpdate(id int DEFAULT NULL, templatename varchar DEFAULT NULL,
    configurationprofile_id int DEFAULT NULL, isdeleted boolean DEFAULT false, bankid bigint DEFAULT NULL, terminaltype_id int DEFAULT NULL)
RETURNS SETOF int AS $$
    UPDATE TerminalTemplate tt
    SET TemplateName = solranex_TerminalTemplateUpdate.templatename,
        ConfigurationProfile_Id = coalesce(nullif(solranex_TerminalTemplateUpdate.configurationprofile_id, 0), tt.ConfigurationProfile_Id),
        IsDeleted = coalesce(solranex_TerminalTemplateUpdate.isdeleted, false), BankId = solranex_TerminalTemplateUpdate.bankid,
        TerminalType_Id = solranex_TerminalTemplateUpdate.terminaltype_id
    WHERE tt.Id = solranex_TerminalTemplateUpdate.id
    RETURNING tt.Id
$$ LANGUAGE sql;

-- The terminals of a template with their update state (updated: took their new configuration at a sign-in).
CREATE OR REPLACE FUNCTION solranex_UpdateTerminalStateSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, terminaltemplateid bigint DEFAULT NULL, isupdated boolean DEFAULT NULL)
RETURNS TABLE (NodeId int, TerminalId numeric, SerialNumber varchar, LastUpdate timestamp, TotalCount int) AS $$
    SELECT t.NodeId, t.TerminalId,
           (SELECT i.SerialNumber FROM InventoryTerminal i WHERE i.TerminalNodeId = t.NodeId AND NOT i.IsDeleted ORDER BY i.Id LIMIT 1),
           t.LastUpdate, (count(*) OVER ())::int
    FROM Terminal t
    WHERE t.TerminalTemplateId = solranex_UpdateTerminalStateSearch.terminaltemplateid AND NOT t.IsDeleted
      AND (solranex_UpdateTerminalStateSearch.isupdated IS NULL OR t.IsUpdated = solranex_UpdateTerminalStateSearch.isupdated)
    ORDER BY t.NodeId
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

-- Assignments of terminals to templates, by id, template or terminal.
CREATE OR REPLACE FUNCTION solranex_TerminalAssignedTemplatesSelect(id int DEFAULT NULL, terminaltemplateid int DEFAULT NULL,
    terminalnodeid int DEFAULT NULL)
RETURNS SETOF TerminalAssignedTemplates AS $$
    SELECT * FROM TerminalAssignedTemplates a
    WHERE (solranex_TerminalAssignedTemplatesSelect.id IS NULL OR a.Id = solranex_TerminalAssignedTemplatesSelect.id)
      AND (solranex_TerminalAssignedTemplatesSelect.terminaltemplateid IS NULL OR a.TerminalTemplateId = solranex_TerminalAssignedTemplatesSelect.terminaltemplateid)
      AND (solranex_TerminalAssignedTemplatesSelect.terminalnodeid IS NULL OR a.TerminalNodeId = solranex_TerminalAssignedTemplatesSelect.terminalnodeid)
    ORDER BY a.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TerminalAssignedTemplatesInsert(terminalnodeid int DEFAULT NULL, terminaltemplateid int DEFAULT NULL)
RETURNS int AS $$
    INSERT INTO TerminalAssignedTemplates (TerminalNodeId, TerminalTemplateId) VALUES (terminalnodeid, terminaltemplateid) RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TerminalAssignedTemplatesDelete(id int DEFAULT NULL)
RETURNS void AS $$
    DELETE FROM TerminalAssignedTemplates a WHERE a.Id = solranex_TerminalAssignedTemplatesDelete.id
$$ LANGUAGE sql;

-- A copy of a profile's values in the new profile; each one-value parameter the old profile lacks (none when it is 0)
-- starts from its default value.
CREATE OR REPLACE FUNCTION solranex_CloneConfigurationProfile(newprofileid int DEFAULT NULL, oldprofileid int DEFAULT NULL)
RETURNS int AS $$
    INSERT INTO ConfigurationProfileParamters (ConfigurationProfileId, ParameterId, ParamterValue, ColoumnId, RowId)
    SELECT newprofileid, v.ParameterId, v.ParamterValue, v.ColoumnId, v.RowId
    FROM ConfigurationProfileParamters v WHERE v.ConfigurationProfileId = oldprofileid
    UNION ALL
    SELECT newprofileid, p.Id, p.DefaultValue, NULL, NULL FROM Parameters p
    WHERE NOT p.IsMulti AND NOT EXISTS (SELECT 1 FROM ConfigurationProfileParamters v
                                        WHERE v.ConfigurationProfileId = oldprofileid AND v.ParameterId = p.Id);
    SELECT newprofileid
$$ LANGUAGE sql;

-- The parameters a profile holds: every parameter (a profile starts with a value for each one-value parameter).
CREATE OR REPLACE FUNCTION solranex_ParametersSelect(configurationprofileid int DEFAULT NULL)
RETURNS TABLE (ParamterId int, Name varchar, Type varchar, IsMulti boolean, RefrenceId int) AS $$
    SELECT p.ParamterId, p.Name, p.Type, p.IsMulti, p.Id FROM Parameters p ORDER BY p.ParamterId
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ConfigurationProfileParamtersSelect(id bigint DEFAULT NULL, configurationprofileid int DEFAULT NULL)
RETURNS SETOF ConfigurationProfileParamters AS $$
    SELECT * FROM ConfigurationProfileParamters v
    WHERE (solranex_ConfigurationProfileParamtersSelect.id IS NULL OR v.Id = solranex_ConfigurationProfileParamtersSelect.id)
      AND v.ConfigurationProfileId = solranex_ConfigurationProfileParamtersSelect.configurationprofileid
    ORDER BY v.ParameterId, v.RowId, v.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ConfigurationProfileParamtersInsert(configurationprofileid int DEFAULT NULL,
    parameterid int DEFAULT NULL, paramtervalue text DEFAULT NULL, coloumnid int DEFAULT NULL, rowid int DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO ConfigurationProfileParamters (ConfigurationProfileId, ParameterId, ParamterValue, ColoumnId, RowId)
    VALUES (configurationprofileid, parameterid, paramtervalue, coloumnid, rowid)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ConfigurationProfileParamtersUpdate(id bigint DEFAULT NULL, configurationprofileid int DEFAULT NULL,
    parameterid int DEFAULT NULL, paramtervalue text DEFAULT NULL, coloumnid int DEFAULT NULL, rowid int DEFAULT NULL)
RETURNS SETOF bigint AS $$
    UPDATE ConfigurationProfileParamters v
    SET ConfigurationProfileId = solranex_ConfigurationProfileParamtersUpdate.configurationprofileid,
        ParameterId = solranex_ConfigurationProfileParamtersUpdate.parameterid,
        ParamterValue = solranex_ConfigurationProfileParamtersUpdate.paramtervalue,
        ColoumnId = solranex_ConfigurationProfileParamtersUpdate.coloumnid, RowId = solranex_ConfigurationProfileParamtersUpdate.rowid
    WHERE v.Id = solranex_ConfigurationProfileParamtersUpdate.id
    RETURNING v.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ConfigurationProfileParamtersDelete(id bigint DEFAULT NULL)
RETURNS void AS $$
    DELETE FROM ConfigurationProfileParamters v WHERE v.Id = solranex_ConfigurationProfileParamtersDelete.id
$$ LANGUAGE sql;

-- Files: by id; by id when it is one of the profile's files; the profile's file of that name.
CREATE OR REPLACE FUNCTION solranex_TerminalFilesSelect(id int DEFAULT NULL)
RETURNS SETOF TerminalFiles AS $$
    SELECT * FROM TerminalFiles f WHERE f.ID = solranex_TerminalFilesSelect.id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TerminalFilesSelectByNode(id int DEFAULT NULL, nodeid int DEFAULT NULL,
    configid int DEFAULT NULL, templateid int DEFAULT NULL)
RETURNS SETOF TerminalFiles AS $$
    SELECT f.* FROM TerminalFiles f
    WHERE f.ID = solranex_TerminalFilesSelectByNode.id
      AND EXISTS (SELECT 1 FROM ConfigurationProfileParamters v JOIN Parameters p ON p.Id = v.ParameterId
                  WHERE v.ConfigurationProfileId = solranex_TerminalFilesSelectByNode.configid AND p.Type = 'file'
                    AND v.ParamterValue = f.ID::text)
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TerminalFilesCheckExists(profileid int DEFAULT NULL, filename varchar DEFAULT NULL)
RETURNS SETOF TerminalFiles AS $$
    SELECT f.* FROM TerminalFiles f
    WHERE f.FileName = solranex_TerminalFilesCheckExists.filename
      AND EXISTS (SELECT 1 FROM ConfigurationProfileParamters v JOIN Parameters p ON p.Id = v.ParameterId
                  WHERE v.ConfigurationProfileId = solranex_TerminalFilesCheckExists.profileid AND p.Type = 'file'
                    AND v.ParamterValue = f.ID::text)
    ORDER BY f.ID LIMIT 1
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TerminalFilesInsert(filename varchar DEFAULT NULL, filecontent bytea DEFAULT NULL,
    uploaddate timestamp DEFAULT NULL, isterminalspecific boolean DEFAULT false, terminalfilecategoryid int DEFAULT NULL)
RETURNS int AS $$
    INSERT INTO TerminalFiles (FileName, FileContent, UploadDate, IsTerminalSpecific, TerminalFileCategoryId)
    VALUES (filename, filecontent, coalesce(uploaddate, now()), coalesce(isterminalspecific, false), terminalfilecategoryid)
    RETURNING ID
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TerminalFilesUpdate(id int DEFAULT NULL, filename varchar DEFAULT NULL, filecontent bytea DEFAULT NULL,
    uploaddate timestamp DEFAULT NULL, isterminalspecific boolean DEFAULT false, terminalfilecategoryid int DEFAULT NULL)
RETURNS SETOF int AS $$
    UPDATE TerminalFiles f
    SET FileName = solranex_TerminalFilesUpdate.filename, FileContent = solranex_TerminalFilesUpdate.filecontent,
        UploadDate = coalesce(solranex_TerminalFilesUpdate.uploaddate, now()),
        IsTerminalSpecific = coalesce(solranex_TerminalFilesUpdate.isterminalspecific, false),
        TerminalFileCategoryId = solranex_TerminalFilesUpdate.terminalfilecategoryid
    WHERE f.ID = solranex_TerminalFilesUpdate.id
    RETURNING f.ID
$$ LANGUAGE sql;

-- The change history of a configuration profile, newest first.
CREATE OR REPLACE FUNCTION solranex_ConfigHistoryInsert(configurationprofileid int DEFAULT NULL, sessionid varchar DEFAULT NULL,
    ipaddress varchar DEFAULT NULL, userid int DEFAULT NULL, username varchar DEFAULT NULL, actionname varchar DEFAULT NULL,
    label varchar DEFAULT NULL, oldvalue text DEFAULT NULL, newvalue text DEFAULT NULL)
RETURNS int AS $$
    INSERT INTO ConfigHistory (ConfigurationProfileId, SessionId, IpAddress, UserId, UserName, ActionName, Label, OldValue, NewValue)
    VALUES (configurationprofileid, sessionid, ipaddress, userid, username, actionname, label, oldvalue, newvalue)
    RETURNING AuditId
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ConfigHistorySearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, configurationprofileid int DEFAULT NULL)
RETURNS TABLE (AuditId int, Label varchar, UserName varchar, ActionDate timestamp, ActionName varchar, OldValue text,
    NewValue text, TotalCount int) AS $$
    SELECT h.AuditId, h.Label, h.UserName, h.ActionDate, h.ActionName, h.OldValue, h.NewValue, (count(*) OVER ())::int
    FROM ConfigHistory h WHERE h.ConfigurationProfileId = solranex_ConfigHistorySearch.configurationprofileid
    ORDER BY h.AuditId DESC
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TerminalSelectByAppVersion(appversionid bigint DEFAULT NULL)
RETURNS SETOF Terminal AS $$
    SELECT * FROM Terminal t WHERE t.ApplicationVersionId = solranex_TerminalSelectByAppVersion.appversionid AND NOT t.IsDeleted
    ORDER BY t.NodeId
$$ LANGUAGE sql;

-- Terminal IDs stay unique among deleted terminals too.
CREATE OR REPLACE FUNCTION solranex_TerminalIsExistByTerminalId(terminalid numeric DEFAULT NULL)
RETURNS SETOF int AS $$
    SELECT t.NodeId FROM Terminal t WHERE t.TerminalId = solranex_TerminalIsExistByTerminalId.terminalid
$$ LANGUAGE sql;

-- (issue 23) The bank's terminals, whose activity in the period the inactive terminals' dashboard weighs.
CREATE OR REPLACE FUNCTION solranex_TerminalActivitySelect(bankid bigint DEFAULT NULL, startdate timestamp DEFAULT NULL,
    enddate timestamp DEFAULT NULL)
RETURNS TABLE (NodeId int, TerminalId numeric) AS $$
    SELECT t.NodeId, t.TerminalId FROM Terminal t WHERE t.BankId = $1 AND NOT t.IsDeleted ORDER BY t.TerminalId
$$ LANGUAGE sql;

-- issue 18: a merchant's default terminal (else its primary, else its first one).
CREATE OR REPLACE FUNCTION solranex_SelectOneDefaultTerminalByMerchantRefId(merchantrefid numeric DEFAULT NULL)
RETURNS SETOF Terminal AS $$
    SELECT t.* FROM Terminal t JOIN TerminalMerchant tm ON tm.NodeId = t.NodeId
    WHERE tm.MerchantRefId = solranex_SelectOneDefaultTerminalByMerchantRefId.merchantrefid AND NOT t.IsDeleted
    ORDER BY t.IsDefaultTerminal DESC, tm.IsPrimary DESC, t.NodeId LIMIT 1
$$ LANGUAGE sql;
