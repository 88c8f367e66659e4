-- Procedures of the banks' groups of merchant category codes: GroupCategoryCodeDbHelper, GroupCategoryCodeRelationDbHelper,
-- GroupCategoryCodeAccountsDbHelper, MerchantCategoryCodeDBHelper, and the groups' accounts (CyberSourceAccountDBHelper,
-- MiGSAccountDBHelper, MPGSAccountDBHelper).

-- A category code by id, or (id NULL) all of them.
CREATE OR REPLACE FUNCTION solranex_MerchantCategoryCodeSelect(id int DEFAULT NULL)
RETURNS SETOF MerchantCategoryCode AS $$
    SELECT * FROM MerchantCategoryCode c
    WHERE solranex_MerchantCategoryCodeSelect.id IS NULL OR c.Id = solranex_MerchantCategoryCodeSelect.id
    ORDER BY c.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_FetchAllGroupsByBankId(bankid bigint DEFAULT NULL)
RETURNS SETOF GroupCategoryCode AS $$
    SELECT * FROM GroupCategoryCode g WHERE g.BankId = solranex_FetchAllGroupsByBankId.bankid ORDER BY g.Id
$$ LANGUAGE sql;

-- The id of the bank's group of that name (names compared without case), 0 when there is none.
CREATE OR REPLACE FUNCTION solranex_CheckIfGroupNameExist(bankid bigint DEFAULT NULL, groupname varchar DEFAULT NULL)
RETURNS bigint AS $$
    SELECT coalesce((SELECT g.Id FROM GroupCategoryCode g
                     WHERE g.BankId = solranex_CheckIfGroupNameExist.bankid
                       AND lower(g.GroupName) = lower(solranex_CheckIfGroupNameExist.groupname) LIMIT 1), 0)
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_CheckIfGroupExistInBank(bankid bigint DEFAULT NULL, id bigint DEFAULT NULL)
RETURNS boolean AS $$
    SELECT EXISTS (SELECT 1 FROM GroupCategoryCode g
                   WHERE g.Id = solranex_CheckIfGroupExistInBank.id AND g.BankId = solranex_CheckIfGroupExistInBank.bankid)
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_FetchGroupData(bankid bigint DEFAULT NULL, id bigint DEFAULT NULL)
RETURNS SETOF GroupCategoryCode AS $$
    SELECT * FROM GroupCategoryCode g WHERE g.Id = solranex_FetchGroupData.id AND g.BankId = solranex_FetchGroupData.bankid
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_GroupCategoryCodeInsert(groupname varchar DEFAULT NULL, autosettlementdays int DEFAULT 0,
    bankid bigint DEFAULT NULL, qrsettlementdays int DEFAULT 0)
RETURNS bigint AS $$
    INSERT INTO GroupCategoryCode (GroupName, BankId, AutoSettlementDays, QRSettlementDays)
    VALUES (groupname, bankid, coalesce(autosettlementdays, 0), coalesce(qrsettlementdays, 0))
    RETURNING Id
$$ LANGUAGE sql;

-- A bank edits only its own groups.
CREATE OR REPLACE FUNCTION solranex_GroupCategoryCodeUpdate(id bigint DEFAULT NULL, groupname varchar DEFAULT NULL,
    bankid bigint DEFAULT NULL, autosettlementdays int DEFAULT 0, qrsettlementdays int DEFAULT 0)
RETURNS SETOF bigint AS $$
    UPDATE GroupCategoryCode g
    SET GroupName = solranex_GroupCategoryCodeUpdate.groupname,
        AutoSettlementDays = coalesce(solranex_GroupCategoryCodeUpdate.autosettlementdays, 0),
        QRSettlementDays = coalesce(solranex_GroupCategoryCodeUpdate.qrsettlementdays, 0)
    WHERE g.Id = solranex_GroupCategoryCodeUpdate.id AND g.BankId = solranex_GroupCategoryCodeUpdate.bankid
    RETURNING g.Id
$$ LANGUAGE sql;

-- The category codes of all the bank's groups.
CREATE OR REPLACE FUNCTION solranex_getAllCategoryCodesRelationByBankId(bankid bigint DEFAULT NULL)
RETURNS SETOF GroupCategoryCodeRelation AS $$
    SELECT * FROM GroupCategoryCodeRelation r WHERE r.BankId = solranex_getAllCategoryCodesRelationByBankId.bankid ORDER BY r.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_GroupCategoryCodeRelationInsert(groupid bigint DEFAULT NULL, categorycodeid int DEFAULT NULL,
    bankid bigint DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO GroupCategoryCodeRelation (GroupId, CategoryCodeId, BankId) VALUES (groupid, categorycodeid, bankid)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_GroupCategoryCodeRelationDelete(bankid bigint DEFAULT NULL, groupid bigint DEFAULT NULL,
    categorycodeid int DEFAULT NULL)
RETURNS SETOF bigint AS $$
    DELETE FROM GroupCategoryCodeRelation r
    WHERE r.BankId = solranex_GroupCategoryCodeRelationDelete.bankid AND r.GroupId = solranex_GroupCategoryCodeRelationDelete.groupid
      AND r.CategoryCodeId = solranex_GroupCategoryCodeRelationDelete.categorycodeid
    RETURNING r.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_GetGroupCategoryCodeAccountsByGroupId(groupid bigint DEFAULT NULL)
RETURNS SETOF GroupCategoryCodeAccounts AS $$
    SELECT * FROM GroupCategoryCodeAccounts a WHERE a.GroupId = solranex_GetGroupCategoryCodeAccountsByGroupId.groupid
$$ LANGUAGE sql;

-- The accounts of a group of the bank (bank 0: of any bank, for a system user).
CREATE OR REPLACE FUNCTION solranex_GetGroupCategoryCodeAccountsByGroupIdAndBankId(groupid bigint DEFAULT NULL, bankid bigint DEFAULT NULL)
RETURNS SETOF GroupCategoryCodeAccounts AS $$
    SELECT a.* FROM GroupCategoryCodeAccounts a JOIN GroupCategoryCode g ON g.Id = a.GroupId
    WHERE a.GroupId = solranex_GetGroupCategoryCodeAccountsByGroupIdAndBankId.groupid
      AND (coalesce(solranex_GetGroupCategoryCodeAccountsByGroupIdAndBankId.bankid, 0) = 0
           OR g.BankId = solranex_GetGroupCategoryCodeAccountsByGroupIdAndBankId.bankid)
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_GroupCategoryCodeAccountsInsert(groupid bigint DEFAULT NULL,
    cybersourceaccountid bigint DEFAULT NULL, migsaccountid bigint DEFAULT NULL, mpgsaccountid bigint DEFAULT NULL,
    paylinkenabled boolean DEFAULT false, enforce3ds boolean DEFAULT false, istokenized boolean DEFAULT false,
    tokenizationtype int DEFAULT NULL, invoicecloudenable boolean DEFAULT false, settlementcurrency int DEFAULT 0,
    momopayenable boolean DEFAULT false, notifyurl varchar DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO GroupCategoryCodeAccounts (GroupId, CyberSourceAccountId, MIGSAccountId, MPGSAccountId, PayLinkEnabled,
        EnForce3DS, IsTokenized, TokenizationType, InvoiceCloudEnable, SettlementCurrency, MomopayEnable, NotifyURL)
    VALUES (groupid, cybersourceaccountid, migsaccountid, mpgsaccountid, coalesce(paylinkenabled, false),
        coalesce(enforce3ds, false), coalesce(istokenized, false), tokenizationtype, coalesce(invoicecloudenable, false),
        coalesce(settlementcurrency, 0), coalesce(momopayenable, false), notifyurl)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_GroupCategoryCodeAccountsUpdate(id bigint DEFAULT NULL, groupid bigint DEFAULT NULL,
    cybersourceaccountid bigint DEFAULT NULL, migsaccountid bigint DEFAULT NULL, mpgsaccountid bigint DEFAULT NULL,
    paylinkenabled boolean DEFAULT false, enforce3ds boolean DEFAULT false, istokenized boolean DEFAULT false,
    tokenizationtype int DEFAULT NULL, invoicecloudenable boolean DEFAULT false, settlementcurrency int DEFAULT 0,
    momopayenable boolean DEFAULT false, notifyurl varchar DEFAULT NULL)
RETURNS SETOF bigint AS $$
    UPDATE GroupCategoryCodeAccounts a
    SET GroupId = solranex_GroupCategoryCodeAccountsUpdate.groupid,
        CyberSourceAccountId = solranex_GroupCategoryCodeAccountsUpdate.cybersourceaccountid,
        MIGSAccountId = solranex_GroupCategoryCodeAccountsUpdate.migsaccountid,
        MPGSAccountId = solranex_GroupCategoryCodeAccountsUpdate.mpgsaccountid,
        PayLinkEnabled = coalesce(solranex_GroupCategoryCodeAccountsUpdate.paylinkenabled, false),
        EnForce3DS = coalesce(solranex_GroupCategoryCodeAccountsUpdate.enforce3ds, false),
        IsTokenized = coalesce(solranex_GroupCategoryCodeAccountsUpdate.istokenized, false),
        TokenizationType = solranex_GroupCategoryCodeAccountsUpdate.tokenizationtype,
        InvoiceCloudEnable = coalesce(solranex_GroupCategoryCodeAccountsUpdate.invoicecloudenable, false),
        SettlementCurrency = coalesce(solranex_GroupCategoryCodeAccountsUpdate.settlementcurrency, 0),
        MomopayEnable = coalesce(solranex_GroupCategoryCodeAccountsUpdate.momopayenable, false),
        NotifyURL = solranex_GroupCategoryCodeAccountsUpdate.notifyurl
    WHERE a.Id = solranex_GroupCategoryCodeAccountsUpdate.id
    RETURNING a.Id
$$ LANGUAGE sql;

-- The accounts themselves. A group's MiGS or MPGS account has no merchant (merchant reference 0).
CREATE OR REPLACE FUNCTION solranex_CyberSourceAccountSelect(id bigint DEFAULT NULL)
RETURNS SETOF CyberSourceAccount AS $$
    SELECT * FROM CyberSourceAccount a WHERE a.Id = solranex_CyberSourceAccountSelect.id
$$ LANGUAGE sql;

-- a merchant's account has its merchant and bank host (a database of an earlier start has the function without them)
DROP FUNCTION IF EXISTS solranex_CyberSourceAccountInsert(varchar, varchar, varchar, varchar, varchar, varchar, varchar, varchar, boolean, boolean, boolean);
CREATE OR REPLACE FUNCTION solranex_CyberSourceAccountInsert(merchantid varchar DEFAULT NULL, keyid varchar DEFAULT NULL,
    secretkey varchar DEFAULT NULL, apikey varchar DEFAULT NULL, apikeyidentifier varchar DEFAULT NULL,
    orgunitid varchar DEFAULT NULL, fingerprintorgid varchar DEFAULT NULL, samsungpayserviceid varchar DEFAULT NULL,
    is3ds2 boolean DEFAULT false, isignoredm boolean DEFAULT false, iscalldmwithtxn boolean DEFAULT false,
    merchantrefid bigint DEFAULT NULL, bankhostid bigint DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO CyberSourceAccount (MerchantId, KeyId, SecretKey, APIKey, APIKeyIdentifier, OrgUnitId, FingerPrintOrgId,
        SamsungPayServiceId, Is3ds2, IsIgnoreDM, IsCallDMwithTxn, MerchantRefId, BankHostId)
    VALUES (merchantid, keyid, secretkey, apikey, apikeyidentifier, orgunitid, fingerprintorgid, samsungpayserviceid,
        coalesce(is3ds2, false), coalesce(isignoredm, false), coalesce(iscalldmwithtxn, false), merchantrefid, bankhostid)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_CyberSourceAccountUpdate(id bigint DEFAULT NULL, merchantid varchar DEFAULT NULL,
    keyid varchar DEFAULT NULL, secretkey varchar DEFAULT NULL, apikey varchar DEFAULT NULL,
    apikeyidentifier varchar DEFAULT NULL, orgunitid varchar DEFAULT NULL, fingerprintorgid varchar DEFAULT NULL,
    samsungpayserviceid varchar DEFAULT NULL, is3ds2 boolean DEFAULT false, isignoredm boolean DEFAULT false,
    iscalldmwithtxn boolean DEFAULT false)
RETURNS SETOF bigint AS $$
    UPDATE CyberSourceAccount a
    SET MerchantId = solranex_CyberSourceAccountUpdate.merchantid, KeyId = solranex_CyberSourceAccountUpdate.keyid,
        SecretKey = solranex_CyberSourceAccountUpdate.secretkey, APIKey = solranex_CyberSourceAccountUpdate.apikey,
        APIKeyIdentifier = solranex_CyberSourceAccountUpdate.apikeyidentifier,
        OrgUnitId = solranex_CyberSourceAccountUpdate.orgunitid,
        FingerPrintOrgId = solranex_CyberSourceAccountUpdate.fingerprintorgid,
        SamsungPayServiceId = solranex_CyberSourceAccountUpdate.samsungpayserviceid,
        Is3ds2 = coalesce(solranex_CyberSourceAccountUpdate.is3ds2, false),
        IsIgnoreDM = coalesce(solranex_CyberSourceAccountUpdate.isignoredm, false),
        IsCallDMwithTxn = coalesce(solranex_CyberSourceAccountUpdate.iscalldmwithtxn, false)
    WHERE a.Id = solranex_CyberSourceAccountUpdate.id
    RETURNING a.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MiGSAccountSelect(id bigint DEFAULT NULL)
RETURNS SETOF MiGSAccount AS $$
    SELECT * FROM MiGSAccount a WHERE a.Id = solranex_MiGSAccountSelect.id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MiGSAccountInsert(amamerchantid varchar DEFAULT NULL, amauser varchar DEFAULT NULL,
    amapassword varchar DEFAULT NULL, amaaccesscode varchar DEFAULT NULL, amasecrethashkey varchar DEFAULT NULL,
    merchantrefid bigint DEFAULT NULL, isdeleted boolean DEFAULT false, bankhostid bigint DEFAULT 0)
RETURNS bigint AS $$
    INSERT INTO MiGSAccount (AMAMerchantId, AMAUser, AMAPassword, AMAAccessCode, AMASecretHashKey, MerchantRefId, IsDeleted, BankHostId)
    VALUES (amamerchantid, amauser, amapassword, amaaccesscode, amasecrethashkey, nullif(merchantrefid, 0),
        coalesce(isdeleted, false), coalesce(bankhostid, 0))
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MiGSAccountUpdate(id bigint DEFAULT NULL, amamerchantid varchar DEFAULT NULL,
    amauser varchar DEFAULT NULL, amapassword varchar DEFAULT NULL, amaaccesscode varchar DEFAULT NULL,
    amasecrethashkey varchar DEFAULT NULL, merchantrefid bigint DEFAULT NULL, isdeleted boolean DEFAULT false,
    bankhostid bigint DEFAULT 0)
RETURNS SETOF bigint AS $$
    UPDATE MiGSAccount a
    SET AMAMerchantId = solranex_MiGSAccountUpdate.amamerchantid, AMAUser = solranex_MiGSAccountUpdate.amauser,
        AMAPassword = solranex_MiGSAccountUpdate.amapassword, AMAAccessCode = solranex_MiGSAccountUpdate.amaaccesscode,
        AMASecretHashKey = solranex_MiGSAccountUpdate.amasecrethashkey,
        MerchantRefId = nullif(solranex_MiGSAccountUpdate.merchantrefid, 0),
        IsDeleted = coalesce(solranex_MiGSAccountUpdate.isdeleted, false),
        BankHostId = coalesce(solranex_MiGSAccountUpdate.bankhostid, 0)
    WHERE a.Id = solranex_MiGSAccountUpdate.id
    RETURNING a.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MPGSAccountSelect(id bigint DEFAULT NULL)
RETURNS SETOF MPGSAccount AS $$
    SELECT * FROM MPGSAccount a WHERE a.Id = solranex_MPGSAccountSelect.id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MPGSAccountInsert(username varchar DEFAULT NULL, password varchar DEFAULT NULL,
    url varchar DEFAULT NULL, merchantname varchar DEFAULT NULL, merchantrefid bigint DEFAULT NULL,
    bankhostid bigint DEFAULT 0, issubmerchant boolean DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO MPGSAccount (UserName, Password, URL, MerchantName, MerchantRefId, BankHostId, IsSubMerchant)
    VALUES (username, password, url, merchantname, nullif(merchantrefid, 0), coalesce(bankhostid, 0), issubmerchant)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MPGSAccountUpdate(id bigint DEFAULT NULL, username varchar DEFAULT NULL,
    password varchar DEFAULT NULL, url varchar DEFAULT NULL, merchantname varchar DEFAULT NULL,
    merchantrefid bigint DEFAULT NULL, isdeleted boolean DEFAULT false, issubmerchant boolean DEFAULT NULL)
RETURNS SETOF bigint AS $$
    UPDATE MPGSAccount a
    SET UserName = solranex_MPGSAccountUpdate.username, Password = solranex_MPGSAccountUpdate.password,
        URL = solranex_MPGSAccountUpdate.url, MerchantName = solranex_MPGSAccountUpdate.merchantname,
        MerchantRefId = nullif(solranex_MPGSAccountUpdate.merchantrefid, 0),
        IsDeleted = coalesce(solranex_MPGSAccountUpdate.isdeleted, false),
        IsSubMerchant = solranex_MPGSAccountUpdate.issubmerchant
    WHERE a.Id = solranex_MPGSAccountUpdate.id
    RETURNING a.Id
$$ LANGUAGE sql;
