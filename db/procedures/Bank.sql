-- Procedures of the banks' DB helpers: BankDBHelper, BankConfigurationDBHelper, BankHostsDBHelper, BankBinOnusDBHelper,
-- DataTransferFileDbHelper, FeesDBHelper (inserts/updates), TahweelSchemeDBHelper (by bank) and the merchant id range
-- of ConfParamDBHelper.

CREATE OR REPLACE FUNCTION solranex_BankSelectAll()
RETURNS SETOF Bank AS $$
    SELECT * FROM Bank ORDER BY Name
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BankSelect(id bigint DEFAULT NULL)
RETURNS SETOF Bank AS $$
    SELECT * FROM Bank b WHERE b.Id = solranex_BankSelect.id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BankSelectByCode(code varchar DEFAULT NULL)
RETURNS SETOF Bank AS $$
    SELECT * FROM Bank b WHERE lower(b.Code) = lower(solranex_BankSelectByCode.code)
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BankSelectByName(name varchar DEFAULT NULL)
RETURNS SETOF Bank AS $$
    SELECT * FROM Bank b WHERE lower(b.Name) = lower(solranex_BankSelectByName.name)
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BankSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, code varchar DEFAULT NULL, name varchar DEFAULT NULL)
RETURNS TABLE (Id bigint, Code varchar, Name varchar, IsActive boolean, InsertionDate timestamp, UpdateDate timestamp,
    TotalCount int) AS $$
    SELECT b.Id, b.Code, b.Name, b.IsActive, b.InsertionDate, b.UpdateDate, (count(*) OVER ())::int
    FROM Bank b
    WHERE (nullif(solranex_BankSearch.code, '') IS NULL OR b.Code ILIKE '%' || solranex_BankSearch.code || '%')
      AND (nullif(solranex_BankSearch.name, '') IS NULL OR b.Name ILIKE '%' || solranex_BankSearch.name || '%')
    ORDER BY
        CASE WHEN lower(sortdir) = 'desc' THEN NULL ELSE
            CASE lower(sortcol) WHEN 'code' THEN b.Code WHEN 'name' THEN b.Name END END ASC,
        CASE WHEN lower(sortdir) = 'desc' THEN
            CASE lower(sortcol) WHEN 'code' THEN b.Code WHEN 'name' THEN b.Name END END DESC,
        CASE WHEN lower(sortdir) = 'desc' THEN NULL ELSE
            CASE lower(sortcol) WHEN 'insertiondate' THEN b.InsertionDate WHEN 'updatedate' THEN b.UpdateDate END END ASC,
        CASE WHEN lower(sortdir) = 'desc' THEN
            CASE lower(sortcol) WHEN 'insertiondate' THEN b.InsertionDate WHEN 'updatedate' THEN b.UpdateDate END END DESC,
        CASE WHEN lower(sortdir) = 'desc' THEN -b.Id ELSE b.Id END
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

-- Bank codes and names are unique (the portal checks them before saving).
CREATE OR REPLACE FUNCTION solranex_BankInsert(code varchar DEFAULT NULL, name varchar DEFAULT NULL, logo bytea DEFAULT NULL,
    monologo bytea DEFAULT NULL, isactive boolean DEFAULT true, insertiondate timestamp DEFAULT NULL, updatedate timestamp DEFAULT NULL)
RETURNS bigint AS $$
DECLARE
    newid bigint;
BEGIN
    IF EXISTS (SELECT 1 FROM Bank b WHERE lower(b.Code) = lower(solranex_BankInsert.code)) THEN
        RAISE EXCEPTION 'This Bank Short Name already Exist';
    END IF;
    IF EXISTS (SELECT 1 FROM Bank b WHERE lower(b.Name) = lower(solranex_BankInsert.name)) THEN
        RAISE EXCEPTION 'This Bank Name already Exist';
    END IF;
    INSERT INTO Bank (Code, Name, Logo, MonoLogo, IsActive, InsertionDate, UpdateDate)
    VALUES (code, name, logo, monologo, coalesce(isactive, true), coalesce(insertiondate, now()), updatedate)
    RETURNING Bank.Id INTO newid;
    RETURN newid;
END
$$ LANGUAGE plpgsql;

-- Editing a bank keeps its logos when none is uploaded (the portal sends only new ones).
CREATE OR REPLACE FUNCTION solranex_BankUpdate(id bigint DEFAULT NULL, code varchar DEFAULT NULL, name varchar DEFAULT NULL,
    logo bytea DEFAULT NULL, monologo bytea DEFAULT NULL, isactive boolean DEFAULT true, insertiondate timestamp DEFAULT NULL,
    updatedate timestamp DEFAULT NULL)
RETURNS bigint AS $$
BEGIN
    IF EXISTS (SELECT 1 FROM Bank b WHERE lower(b.Code) = lower(solranex_BankUpdate.code) AND b.Id <> solranex_BankUpdate.id) THEN
        RAISE EXCEPTION 'This Bank Short Name already Exist';
    END IF;
    IF EXISTS (SELECT 1 FROM Bank b WHERE lower(b.Name) = lower(solranex_BankUpdate.name) AND b.Id <> solranex_BankUpdate.id) THEN
        RAISE EXCEPTION 'This Bank Name already Exist';
    END IF;
    UPDATE Bank b
    SET Code = solranex_BankUpdate.code, Name = solranex_BankUpdate.name, Logo = coalesce(solranex_BankUpdate.logo, b.Logo),
        MonoLogo = coalesce(solranex_BankUpdate.monologo, b.MonoLogo), IsActive = coalesce(solranex_BankUpdate.isactive, true),
        UpdateDate = coalesce(solranex_BankUpdate.updatedate, now())
    WHERE b.Id = solranex_BankUpdate.id;
    RETURN solranex_BankUpdate.id;
END
$$ LANGUAGE plpgsql;

CREATE OR REPLACE FUNCTION solranex_BankConfigurationSelectByBankId(bankid bigint DEFAULT NULL)
RETURNS SETOF BankConfiguration AS $$
    SELECT * FROM BankConfiguration c WHERE c.BankId = solranex_BankConfigurationSelectByBankId.bankid
$$ LANGUAGE sql;

-- The number of banks whose configuration has the mVisa BIN (0: the BIN is free).
CREATE OR REPLACE FUNCTION solranex_BankConfigurationCheckmVisaBinUnique(mvisabin varchar DEFAULT NULL)
RETURNS bigint AS $$
    SELECT count(*) FROM BankConfiguration c WHERE c.mVisaBin = solranex_BankConfigurationCheckmVisaBinUnique.mvisabin
$$ LANGUAGE sql;

-- A bank has one configuration: inserting it again for the same bank updates it.
CREATE OR REPLACE FUNCTION solranex_BankConfigurationInsert(bankid bigint DEFAULT NULL,
    pos_hostorder varchar DEFAULT NULL,
    ecommerce_hostorder varchar DEFAULT NULL,
    mvisabin varchar DEFAULT NULL,
    encryptto varchar DEFAULT NULL,
    domainnames text DEFAULT NULL,
    ussd varchar DEFAULT NULL,
    lightboxlogo bytea DEFAULT NULL,
    lightboxtopbarcolor varchar DEFAULT NULL,
    lightboxbuttonpaycolor varchar DEFAULT NULL,
    partnermerchantname varchar DEFAULT NULL,
    npsposacquirercode varchar DEFAULT NULL,
    npsecommerceacquirercode varchar DEFAULT NULL,
    npgecommerceacquirercode varchar DEFAULT NULL,
    isecommerce boolean DEFAULT false,
    ispos boolean DEFAULT false,
    isecommerce_ics boolean DEFAULT false,
    ispos_ics boolean DEFAULT false,
    ecommerce_ics_ismigs boolean DEFAULT false,
    pos_ics_ismigs boolean DEFAULT false,
    isecommerce_nps boolean DEFAULT false,
    ispos_nps boolean DEFAULT false,
    isecommerce_dravolin boolean DEFAULT false,
    isdigqr boolean DEFAULT false,
    digqr_ismvisa boolean DEFAULT false,
    digqr_istahweel boolean DEFAULT false,
    digqr_ismasterpath boolean DEFAULT false,
    ismerchantapp boolean DEFAULT false,
    isapplepay boolean DEFAULT false,
    isbinonus boolean DEFAULT false,
    vposenabled boolean DEFAULT false,
    ismobilesdk boolean DEFAULT false,
    domesticroute boolean DEFAULT false,
    yallapay boolean DEFAULT false,
    ispayshield boolean DEFAULT false,
    isdisputeenabled boolean DEFAULT false,
    isbenefit boolean DEFAULT false,
    enablemomoqrgenerator boolean DEFAULT false,
    hostrefidfornotification int DEFAULT NULL,
    hostrefidforpoints int DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO BankConfiguration (BankId, pos_hostorder, ecommerce_hostorder, mvisabin, encryptto, domainnames, ussd, lightboxlogo, lightboxtopbarcolor, lightboxbuttonpaycolor, partnermerchantname, npsposacquirercode, npsecommerceacquirercode, npgecommerceacquirercode, isecommerce, ispos, isecommerce_ics, ispos_ics, ecommerce_ics_ismigs, pos_ics_ismigs, isecommerce_nps, ispos_nps, isecommerce_dravolin, isdigqr, digqr_ismvisa, digqr_istahweel, digqr_ismasterpath, ismerchantapp, isapplepay, isbinonus, vposenabled, ismobilesdk, domesticroute, yallapay, ispayshield, isdisputeenabled, isbenefit, enablemomoqrgenerator, hostrefidfornotification, hostrefidforpoints)
    VALUES (bankid, pos_hostorder, ecommerce_hostorder, mvisabin, encryptto, domainnames, ussd, lightboxlogo, lightboxtopbarcolor, lightboxbuttonpaycolor, partnermerchantname, npsposacquirercode, npsecommerceacquirercode, npgecommerceacquirercode, coalesce(isecommerce, false), coalesce(ispos, false), coalesce(isecommerce_ics, false), coalesce(ispos_ics, false), coalesce(ecommerce_ics_ismigs, false), coalesce(pos_ics_ismigs, false), coalesce(isecommerce_nps, false), coalesce(ispos_nps, false), coalesce(isecommerce_dravolin, false), coalesce(isdigqr, false), coalesce(digqr_ismvisa, false), coalesce(digqr_istahweel, false), coalesce(digqr_ismasterpath, false), coalesce(ismerchantapp, false), coalesce(isapplepay, false), coalesce(isbinonus, false), coalesce(vposenabled, false), coalesce(ismobilesdk, false), coalesce(domesticroute, false), coalesce(yallapay, false), coalesce(ispayshield, false), coalesce(isdisputeenabled, false), coalesce(isbenefit, false), coalesce(enablemomoqrgenerator, false), hostrefidfornotification, hostrefidforpoints)
    ON CONFLICT (BankId) DO UPDATE SET pos_hostorder = excluded.pos_hostorder, ecommerce_hostorder = excluded.ecommerce_hostorder, mvisabin = excluded.mvisabin, encryptto = excluded.encryptto, domainnames = excluded.domainnames, ussd = excluded.ussd, lightboxlogo = excluded.lightboxlogo, lightboxtopbarcolor = excluded.lightboxtopbarcolor, lightboxbuttonpaycolor = excluded.lightboxbuttonpaycolor, partnermerchantname = excluded.partnermerchantname, npsposacquirercode = excluded.npsposacquirercode, npsecommerceacquirercode = excluded.npsecommerceacquirercode, npgecommerceacquirercode = excluded.npgecommerceacquirercode, isecommerce = excluded.isecommerce, ispos = excluded.ispos, isecommerce_ics = excluded.isecommerce_ics, ispos_ics = excluded.ispos_ics, ecommerce_ics_ismigs = excluded.ecommerce_ics_ismigs, pos_ics_ismigs = excluded.pos_ics_ismigs, isecommerce_nps = excluded.isecommerce_nps, ispos_nps = excluded.ispos_nps, isecommerce_dravolin = excluded.isecommerce_dravolin, isdigqr = excluded.isdigqr, digqr_ismvisa = excluded.digqr_ismvisa, digqr_istahweel = excluded.digqr_istahweel, digqr_ismasterpath = excluded.digqr_ismasterpath, ismerchantapp = excluded.ismerchantapp, isapplepay = excluded.isapplepay, isbinonus = excluded.isbinonus, vposenabled = excluded.vposenabled, ismobilesdk = excluded.ismobilesdk, domesticroute = excluded.domesticroute, yallapay = excluded.yallapay, ispayshield = excluded.ispayshield, isdisputeenabled = excluded.isdisputeenabled, isbenefit = excluded.isbenefit, enablemomoqrgenerator = excluded.enablemomoqrgenerator, hostrefidfornotification = excluded.hostrefidfornotification, hostrefidforpoints = excluded.hostrefidforpoints
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BankConfigurationUpdate(id bigint DEFAULT NULL, bankid bigint DEFAULT NULL,
    pos_hostorder varchar DEFAULT NULL,
    ecommerce_hostorder varchar DEFAULT NULL,
    mvisabin varchar DEFAULT NULL,
    encryptto varchar DEFAULT NULL,
    domainnames text DEFAULT NULL,
    ussd varchar DEFAULT NULL,
    lightboxlogo bytea DEFAULT NULL,
    lightboxtopbarcolor varchar DEFAULT NULL,
    lightboxbuttonpaycolor varchar DEFAULT NULL,
    partnermerchantname varchar DEFAULT NULL,
    npsposacquirercode varchar DEFAULT NULL,
    npsecommerceacquirercode varchar DEFAULT NULL,
    npgecommerceacquirercode varchar DEFAULT NULL,
    isecommerce boolean DEFAULT false,
    ispos boolean DEFAULT false,
    isecommerce_ics boolean DEFAULT false,
    ispos_ics boolean DEFAULT false,
    ecommerce_ics_ismigs boolean DEFAULT false,
    pos_ics_ismigs boolean DEFAULT false,
    isecommerce_nps boolean DEFAULT false,
    ispos_nps boolean DEFAULT false,
    isecommerce_dravolin boolean DEFAULT false,
    isdigqr boolean DEFAULT false,
    digqr_ismvisa boolean DEFAULT false,
    digqr_istahweel boolean DEFAULT false,
    digqr_ismasterpath boolean DEFAULT false,
    ismerchantapp boolean DEFAULT false,
    isapplepay boolean DEFAULT false,
    isbinonus boolean DEFAULT false,
    vposenabled boolean DEFAULT false,
    ismobilesdk boolean DEFAULT false,
    domesticroute boolean DEFAULT false,
    yallapay boolean DEFAULT false,
    ispayshield boolean DEFAULT false,
    isdisputeenabled boolean DEFAULT false,
    isbenefit boolean DEFAULT false,
    enablemomoqrgenerator boolean DEFAULT false,
    hostrefidfornotification int DEFAULT NULL,
    hostrefidforpoints int DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE BankConfiguration c
    SET BankId = solranex_BankConfigurationUpdate.bankid, pos_hostorder = solranex_BankConfigurationUpdate.pos_hostorder, ecommerce_hostorder = solranex_BankConfigurationUpdate.ecommerce_hostorder, mvisabin = solranex_BankConfigurationUpdate.mvisabin, encryptto = solranex_BankConfigurationUpdate.encryptto, domainnames = solranex_BankConfigurationUpdate.domainnames, ussd = solranex_BankConfigurationUpdate.ussd, lightboxlogo = solranex_BankConfigurationUpdate.lightboxlogo, lightboxtopbarcolor = solranex_BankConfigurationUpdate.lightboxtopbarcolor, lightboxbuttonpaycolor = solranex_BankConfigurationUpdate.lightboxbuttonpaycolor, partnermerchantname = solranex_BankConfigurationUpdate.partnermerchantname, npsposacquirercode = solranex_BankConfigurationUpdate.npsposacquirercode, npsecommerceacquirercode = solranex_BankConfigurationUpdate.npsecommerceacquirercode, npgecommerceacquirercode = solranex_BankConfigurationUpdate.npgecommerceacquirercode, isecommerce = coalesce(solranex_BankConfigurationUpdate.isecommerce, false), ispos = coalesce(solranex_BankConfigurationUpdate.ispos, false), isecommerce_ics = coalesce(solranex_BankConfigurationUpdate.isecommerce_ics, false), ispos_ics = coalesce(solranex_BankConfigurationUpdate.ispos_ics, false), ecommerce_ics_ismigs = coalesce(solranex_BankConfigurationUpdate.ecommerce_ics_ismigs, false), pos_ics_ismigs = coalesce(solranex_BankConfigurationUpdate.pos_ics_ismigs, false), isecommerce_nps = coalesce(solranex_BankConfigurationUpdate.isecommerce_nps, false), ispos_nps = coalesce(solranex_BankConfigurationUpdate.ispos_nps, false), isecommerce_dravolin = coalesce(solranex_BankConfigurationUpdate.isecommerce_dravolin, false), isdigqr = coalesce(solranex_BankConfigurationUpdate.isdigqr, false), digqr_ismvisa = coalesce(solranex_BankConfigurationUpdate.digqr_ismvisa, false), digqr_istahweel = coalesce(solranex_BankConfigurationUpdate.digqr_istahweel, false), digqr_ismasterpath = coalesce(solranex_BankConfigurationUpdate.digqr_ismasterpath, false), ismerchantapp = coalesce(solranex_BankConfigurationUpdate.ismerchantapp, false), isapplepay = coalesce(solranex_BankConfigurationUpdate.isapplepay, false), isbinonus = coalesce(solranex_BankConfigurationUpdate.isbinonus, false), vposenabled = coalesce(solranex_BankConfigurationUpdate.vposenabled, false), ismobilesdk = coalesce(solranex_BankConfigurationUpdate.ismobilesdk, false), domesticroute = coalesce(solranex_BankConfigurationUpdate.domesticroute, false), yallapay = coalesce(solranex_BankConfigurationUpdate.yallapay, false), ispayshield = coalesce(solranex_BankConfigurationUpdate.ispayshield, false), isdisputeenabled = coalesce(solranex_BankConfigurationUpdate.isdisputeenabled, false), isbenefit = coalesce(solranex_BankConfigurationUpdate.isbenefit, false), enablemomoqrgenerator = coalesce(solranex_BankConfigurationUpdate.enablemomoqrgenerator, false), hostrefidfornotification = solranex_BankConfigurationUpdate.hostrefidfornotification, hostrefidforpoints = solranex_BankConfigurationUpdate.hostrefidforpoints
    WHERE c.Id = solranex_BankConfigurationUpdate.id
    RETURNING c.Id
$$ LANGUAGE sql;

-- The hosts the bank works with (BankHostVM: the link with its host's name and message format).
CREATE OR REPLACE FUNCTION solranex_BankHostSelectByBankId(bankid bigint DEFAULT NULL)
RETURNS TABLE (Id bigint, BankId int, HostRefId int, CreateDate timestamp, HostName varchar, CommunicationMessageFormatId int,
    IsEnabled boolean) AS $$
    SELECT bh.Id, bh.BankId::int, bh.HostRefId, bh.CreateDate, h.HostName, coalesce(h.CommunicationMessageFormatId, 0), bh.IsEnabled
    FROM BankHost bh LEFT JOIN Host h ON h.HostRefId = bh.HostRefId
    WHERE bh.BankId = solranex_BankHostSelectByBankId.bankid
    ORDER BY bh.Id
$$ LANGUAGE sql;

-- Every host, marked IsEnabled when the bank works with it.
CREATE OR REPLACE FUNCTION solranex_BankHostSelectAllByBankId(bankid bigint DEFAULT NULL)
RETURNS TABLE (Id bigint, BankId int, HostRefId int, CreateDate timestamp, HostName varchar, CommunicationMessageFormatId int,
    IsEnabled boolean) AS $$
    SELECT bh.Id, solranex_BankHostSelectAllByBankId.bankid::int, h.HostRefId, bh.CreateDate, h.HostName,
        coalesce(h.CommunicationMessageFormatId, 0), coalesce(bh.IsEnabled, false)
    FROM Host h LEFT JOIN BankHost bh ON bh.HostRefId = h.HostRefId AND bh.BankId = solranex_BankHostSelectAllByBankId.bankid
    ORDER BY h.HostRefId
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BankHostSelectByMessageFormat(communicationmessageformatid int DEFAULT NULL, bankid bigint DEFAULT NULL)
RETURNS TABLE (Id bigint, BankId int, HostRefId int, CreateDate timestamp, HostName varchar, CommunicationMessageFormatId int,
    IsEnabled boolean) AS $$
    SELECT bh.Id, bh.BankId::int, bh.HostRefId, bh.CreateDate, h.HostName, h.CommunicationMessageFormatId, bh.IsEnabled
    FROM BankHost bh JOIN Host h ON h.HostRefId = bh.HostRefId
    WHERE bh.BankId = solranex_BankHostSelectByMessageFormat.bankid
      AND h.CommunicationMessageFormatId = solranex_BankHostSelectByMessageFormat.communicationmessageformatid
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BankHostInsert(bankid bigint DEFAULT NULL, hostrefid int DEFAULT NULL, createdate timestamp DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO BankHost (BankId, HostRefId, IsEnabled, CreateDate) VALUES (bankid, hostrefid, true, coalesce(createdate, now()))
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BankHostDelete(hostrefid int DEFAULT NULL, bankid bigint DEFAULT NULL)
RETURNS SETOF bigint AS $$
    DELETE FROM BankHost bh
    WHERE bh.HostRefId = solranex_BankHostDelete.hostrefid AND bh.BankId = solranex_BankHostDelete.bankid
    RETURNING bh.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BankOnusBinSelectByBankId(bankid bigint DEFAULT NULL)
RETURNS SETOF BankOnusBin AS $$
    SELECT * FROM BankOnusBin o WHERE o.BankId = solranex_BankOnusBinSelectByBankId.bankid AND NOT o.IsDeleted ORDER BY o.Bin
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BankOnusBinInsert(bankid bigint DEFAULT NULL, bin int DEFAULT NULL, isdeleted boolean DEFAULT false)
RETURNS bigint AS $$
    INSERT INTO BankOnusBin (BankId, Bin, IsDeleted) VALUES (bankid, bin, coalesce(isdeleted, false)) RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BankOnusBinUpdate(id bigint DEFAULT NULL, bankid bigint DEFAULT NULL, bin int DEFAULT NULL,
    isdeleted boolean DEFAULT false)
RETURNS bigint AS $$
    UPDATE BankOnusBin o
    SET BankId = solranex_BankOnusBinUpdate.bankid, Bin = solranex_BankOnusBinUpdate.bin, IsDeleted = coalesce(solranex_BankOnusBinUpdate.isdeleted, false)
    WHERE o.Id = solranex_BankOnusBinUpdate.id
    RETURNING o.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_DataTransferFileSelectByBank(bankid bigint DEFAULT NULL)
RETURNS SETOF DataTransferFile AS $$
    SELECT * FROM DataTransferFile d WHERE d.BankId = solranex_DataTransferFileSelectByBank.bankid
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_DataTransferFileSelect(id int DEFAULT NULL)
RETURNS SETOF DataTransferFile AS $$
    SELECT * FROM DataTransferFile d
    WHERE solranex_DataTransferFileSelect.id IS NULL OR solranex_DataTransferFileSelect.id <= 0 OR d.Id = solranex_DataTransferFileSelect.id
    ORDER BY d.Id
$$ LANGUAGE sql;

-- A bank has one data transfer file setting: inserting it again for the same bank updates it.
CREATE OR REPLACE FUNCTION solranex_DataTransferFilesInsert(bankid bigint DEFAULT NULL, autogeneratedenabled boolean DEFAULT false,
    sftpusername varchar DEFAULT NULL, sftppassword text DEFAULT NULL, portnumber int DEFAULT NULL,
    bankcutoffdatetime timestamp DEFAULT NULL, sftpurl varchar DEFAULT NULL, filepath varchar DEFAULT NULL,
    settlementtype int DEFAULT NULL, svafilepath varchar DEFAULT NULL, dtfcutoffdatetime timestamp DEFAULT NULL,
    dtffilepath varchar DEFAULT NULL, clearingfilecutoffdatetime timestamp DEFAULT NULL, clearingfilepath varchar DEFAULT NULL,
    fraudreportfilepath varchar DEFAULT NULL)
RETURNS int AS $$
    INSERT INTO DataTransferFile (BankId, AutoGeneratedEnabled, SftpUserName, SftpPassword, PortNumber, BankCutOffDateTime, SftpUrl,
        FilePath, SettlementType, SVAFilePath, DTFCutOffDateTime, DTFFilePath, ClearingFileCutOffDateTime, ClearingFilePath,
        FraudReportFilePath)
    VALUES (bankid, coalesce(autogeneratedenabled, false), sftpusername, sftppassword, portnumber, bankcutoffdatetime, sftpurl,
        filepath, settlementtype, svafilepath, dtfcutoffdatetime, dtffilepath, clearingfilecutoffdatetime, clearingfilepath,
        fraudreportfilepath)
    ON CONFLICT (BankId) DO UPDATE SET AutoGeneratedEnabled = excluded.AutoGeneratedEnabled, SftpUserName = excluded.SftpUserName,
        SftpPassword = excluded.SftpPassword, PortNumber = excluded.PortNumber, BankCutOffDateTime = excluded.BankCutOffDateTime,
        SftpUrl = excluded.SftpUrl, FilePath = excluded.FilePath, SettlementType = excluded.SettlementType,
        SVAFilePath = excluded.SVAFilePath, DTFCutOffDateTime = excluded.DTFCutOffDateTime, DTFFilePath = excluded.DTFFilePath,
        ClearingFileCutOffDateTime = excluded.ClearingFileCutOffDateTime, ClearingFilePath = excluded.ClearingFilePath,
        FraudReportFilePath = excluded.FraudReportFilePath
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_DataTransferFileUpdate(id int DEFAULT NULL, bankid bigint DEFAULT NULL,
    autogeneratedenabled boolean DEFAULT false, sftpusername varchar DEFAULT NULL, sftppassword text DEFAULT NULL,
    sftpurl varchar DEFAULT NULL, portnumber int DEFAULT NULL, bankcutoffdatetime timestamp DEFAULT NULL, filepath varchar DEFAULT NULL,
    settlementtype int DEFAULT NULL, svafilepath varchar DEFAULT NULL, dtfcutoffdatetime timestamp DEFAULT NULL,
    dtffilepath varchar DEFAULT NULL, clearingfilecutoffdatetime timestamp DEFAULT NULL, clearingfilepath varchar DEFAULT NULL,
    fraudreportfilepath varchar DEFAULT NULL)
RETURNS int AS $$
    UPDATE DataTransferFile d
    SET BankId = solranex_DataTransferFileUpdate.bankid, AutoGeneratedEnabled = coalesce(solranex_DataTransferFileUpdate.autogeneratedenabled, false),
        SftpUserName = solranex_DataTransferFileUpdate.sftpusername, SftpPassword = solranex_DataTransferFileUpdate.sftppassword,
        SftpUrl = solranex_DataTransferFileUpdate.sftpurl, PortNumber = solranex_DataTransferFileUpdate.portnumber,
        BankCutOffDateTime = solranex_DataTransferFileUpdate.bankcutoffdatetime, FilePath = solranex_DataTransferFileUpdate.filepath,
        SettlementType = solranex_DataTransferFileUpdate.settlementtype, SVAFilePath = solranex_DataTransferFileUpdate.svafilepath,
        DTFCutOffDateTime = solranex_DataTransferFileUpdate.dtfcutoffdatetime, DTFFilePath = solranex_DataTransferFileUpdate.dtffilepath,
        ClearingFileCutOffDateTime = solranex_DataTransferFileUpdate.clearingfilecutoffdatetime,
        ClearingFilePath = solranex_DataTransferFileUpdate.clearingfilepath, FraudReportFilePath = solranex_DataTransferFileUpdate.fraudreportfilepath
    WHERE d.Id = solranex_DataTransferFileUpdate.id
    RETURNING d.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_FeesInsert(type int DEFAULT NULL, typevalue int DEFAULT NULL, percentage numeric DEFAULT NULL,
    percentmax numeric DEFAULT NULL, flatfee numeric DEFAULT NULL, percentmin numeric DEFAULT NULL, bankid bigint DEFAULT NULL,
    issystem boolean DEFAULT false)
RETURNS bigint AS $$
    INSERT INTO Fees (Type, TypeValue, Percentage, PercentMax, FlatFee, PercentMin, BankId, IsSystem)
    VALUES (type, typevalue, percentage, percentmax, flatfee, percentmin, bankid, coalesce(issystem, false))
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_FeesUpdate(id bigint DEFAULT NULL, type int DEFAULT NULL, typevalue int DEFAULT NULL,
    percentage numeric DEFAULT NULL, percentmax numeric DEFAULT NULL, flatfee numeric DEFAULT NULL, percentmin numeric DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE Fees f
    SET Type = solranex_FeesUpdate.type, TypeValue = solranex_FeesUpdate.typevalue, Percentage = solranex_FeesUpdate.percentage,
        PercentMax = solranex_FeesUpdate.percentmax, FlatFee = solranex_FeesUpdate.flatfee, PercentMin = solranex_FeesUpdate.percentmin
    WHERE f.Id = solranex_FeesUpdate.id
    RETURNING f.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TahweelSchemeSelectByBankId(cubebankid bigint DEFAULT NULL)
RETURNS SETOF TahweelScheme AS $$
    SELECT * FROM TahweelScheme t WHERE t.CubeBankId = solranex_TahweelSchemeSelectByBankId.cubebankid
$$ LANGUAGE sql;

-- Gives a new bank its range of merchant ids: its copies of the system parameters MerchantIdsRangeFrom/To are moved to
-- the bank's own block (the system range's width, the bank id-th block above the system range).
CREATE OR REPLACE FUNCTION solranex_ConfParameterUpdate_MerchantIdsRange(bankid bigint DEFAULT NULL)
RETURNS SETOF bigint AS $$
    WITH system_range AS (
        SELECT (SELECT ParamValue::bigint FROM ConfParameter WHERE BankId IS NULL AND ParamKey = 'MerchantIdsRangeFrom') AS lo,
               (SELECT ParamValue::bigint FROM ConfParameter WHERE BankId IS NULL AND ParamKey = 'MerchantIdsRangeTo') AS hi)
    UPDATE ConfParameter c
    SET ParamValue = (CASE c.ParamKey
        WHEN 'MerchantIdsRangeFrom' THEN r.lo + solranex_ConfParameterUpdate_MerchantIdsRange.bankid * (r.hi - r.lo + 1)
        ELSE r.hi + solranex_ConfParameterUpdate_MerchantIdsRange.bankid * (r.hi - r.lo + 1) END)::text
    FROM system_range r
    WHERE c.BankId = solranex_ConfParameterUpdate_MerchantIdsRange.bankid
      AND c.ParamKey IN ('MerchantIdsRangeFrom', 'MerchantIdsRangeTo') AND r.lo IS NOT NULL AND r.hi IS NOT NULL
    RETURNING c.Id
$$ LANGUAGE sql;
