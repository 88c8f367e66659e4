-- Procedures of SOLRANEX.DBHelper.MerchantDBHelper and MPGSAccountDBHelper (merchants by reference id or merchant id,
-- not deleted unless withdeleted; a merchant's MPGS accounts).

CREATE OR REPLACE FUNCTION solranex_MerchantSelect(merchantrefid bigint DEFAULT NULL, withdeleted boolean DEFAULT false)
RETURNS SETOF Merchant AS $$
    SELECT m.* FROM Merchant m
    WHERE m.MerchantRefId = solranex_MerchantSelect.merchantrefid
      AND (coalesce(solranex_MerchantSelect.withdeleted, false) OR NOT m.IsDeleted)
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MerchantSelectByMerchantId(merchantid numeric DEFAULT NULL, withdeleted boolean DEFAULT false)
RETURNS SETOF Merchant AS $$
    SELECT m.* FROM Merchant m
    WHERE m.MerchantId = solranex_MerchantSelectByMerchantId.merchantid
      AND (coalesce(solranex_MerchantSelectByMerchantId.withdeleted, false) OR NOT m.IsDeleted)
$$ LANGUAGE sql;

-- The merchant's MPGS accounts that are not deleted, on the hosts of the bank (any bank when bankid is 0 or NULL),
-- with their hosts (MPGSAccountVM: the merchant page lists one account for each MPGS host of the bank).
DROP FUNCTION IF EXISTS solranex_MPGSAccountSelectByMerchantRefId(bigint, bigint);
CREATE OR REPLACE FUNCTION solranex_MPGSAccountSelectByMerchantRefId(merchantrefid bigint DEFAULT NULL, bankid bigint DEFAULT NULL)
RETURNS TABLE (Id bigint, UserName varchar, Password varchar, URL varchar, MerchantName varchar, MerchantRefId bigint,
    IsDeleted boolean, BankHostId bigint, IsSubMerchant boolean, BankId bigint, HostRefId bigint, HostName varchar) AS $$
    SELECT a.Id, a.UserName, a.Password, a.URL, a.MerchantName, a.MerchantRefId, a.IsDeleted, a.BankHostId,
        a.IsSubMerchant, h.BankId, h.HostRefId::bigint, x.HostName
    FROM MPGSAccount a LEFT JOIN BankHost h ON h.Id = a.BankHostId LEFT JOIN Host x ON x.HostRefId = h.HostRefId
    WHERE a.MerchantRefId = solranex_MPGSAccountSelectByMerchantRefId.merchantrefid AND NOT a.IsDeleted
      AND (solranex_MPGSAccountSelectByMerchantRefId.bankid IS NULL OR solranex_MPGSAccountSelectByMerchantRefId.bankid = 0
           OR h.BankId = solranex_MPGSAccountSelectByMerchantRefId.bankid)
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MerchantSelectAll()
RETURNS SETOF Merchant AS $$
    SELECT * FROM Merchant m WHERE NOT m.IsDeleted ORDER BY m.MerchantRefId
$$ LANGUAGE sql;

-- The merchants linked to the terminal (its primary merchant first).
CREATE OR REPLACE FUNCTION solranex_MerchantSelectTerminalAllowed(nodeid int DEFAULT NULL)
RETURNS SETOF Merchant AS $$
    SELECT m.* FROM Merchant m JOIN TerminalMerchant tm ON tm.MerchantRefId = m.MerchantRefId
    WHERE tm.NodeId = solranex_MerchantSelectTerminalAllowed.nodeid AND NOT m.IsDeleted
    ORDER BY tm.IsPrimary DESC, tm.Id
$$ LANGUAGE sql;

-- MerchantDBHelper.SaveMerchant passes every property of the merchant (BankName and the like are dropped).
CREATE OR REPLACE FUNCTION solranex_MerchantInsert(merchantid numeric DEFAULT NULL, merchantname varchar DEFAULT NULL, merchantnamear varchar DEFAULT NULL,
    bankid bigint DEFAULT NULL, aggregatorid int DEFAULT NULL, aggregatoraccountid bigint DEFAULT NULL,
    merchantparentid int DEFAULT NULL, isaggregator boolean DEFAULT NULL, issettledbyaggregator boolean DEFAULT NULL,
    submerchnatsettledtypeid int DEFAULT NULL, acquirerid varchar DEFAULT NULL, categorycodeid int DEFAULT NULL,
    commercialregno varchar DEFAULT NULL, contractrefno varchar DEFAULT NULL, contactpersonname varchar DEFAULT NULL,
    contactpersonnationalid varchar DEFAULT NULL, contactpersonphone varchar DEFAULT NULL,
    address1 varchar DEFAULT NULL, address2 varchar DEFAULT NULL, countryid bigint DEFAULT NULL,
    stateid bigint DEFAULT NULL, lat double precision DEFAULT NULL, lang varchar DEFAULT NULL,
    logo bytea DEFAULT NULL, settlementid int DEFAULT NULL, bankmdrtemplateid bigint DEFAULT NULL,
    ismdrexp boolean DEFAULT NULL, transactionlimitid bigint DEFAULT NULL, bulkmerchantmasterid bigint DEFAULT NULL,
    canrefund boolean DEFAULT NULL, isdeleted boolean DEFAULT NULL, creationdate timestamp DEFAULT NULL,
    lastupdatedate timestamp DEFAULT NULL, merchantsecurekey text DEFAULT NULL, notifyurl text DEFAULT NULL,
    notifysecretkey text DEFAULT NULL, merchantpaylinkurl text DEFAULT NULL, termsandconditions text DEFAULT NULL,
    termsandconditionsenabled boolean DEFAULT NULL, enforce3dsecure boolean DEFAULT NULL,
    amountenforce3ds numeric DEFAULT NULL, isdeclinenot3ds boolean DEFAULT NULL, isauthcapture boolean DEFAULT NULL,
    isauthcapturecybersource boolean DEFAULT NULL, isauthcaptureepg boolean DEFAULT NULL,
    isauthcapturempgs boolean DEFAULT NULL, isauthcaptureoneshotmpgs boolean DEFAULT NULL,
    iscybersource boolean DEFAULT NULL, isepg boolean DEFAULT NULL, epgaccountid bigint DEFAULT NULL,
    ismigs boolean DEFAULT NULL, ismpgs boolean DEFAULT NULL, ismeeza boolean DEFAULT NULL,
    ismeezapreauth boolean DEFAULT NULL, issinglemessageformeeza boolean DEFAULT NULL,
    isdravolin boolean DEFAULT NULL, istouchpoint boolean DEFAULT NULL, touchpointaccountid bigint DEFAULT NULL,
    tokenizationaccountid bigint DEFAULT NULL, applepayaccountid bigint DEFAULT NULL, iscydarel boolean DEFAULT NULL, cydarelaccountid bigint DEFAULT NULL,
    ismvisa boolean DEFAULT NULL, mvisaaccountid bigint DEFAULT NULL, issetmvisabinrange boolean DEFAULT NULL,
    masterpathaccountid bigint DEFAULT NULL, istahweel boolean DEFAULT NULL, walletaccountid bigint DEFAULT NULL,
    ismomopay boolean DEFAULT NULL, momopayaccountid bigint DEFAULT NULL, isinvoicecloud boolean DEFAULT NULL,
    ispaylink boolean DEFAULT NULL, ispaymobenabled boolean DEFAULT NULL, ispresentment boolean DEFAULT NULL,
    ismerchantapp boolean DEFAULT NULL, ismobilesdk boolean DEFAULT NULL, isr2pbulk boolean DEFAULT NULL,
    vposenabled boolean DEFAULT NULL, yallapay boolean DEFAULT NULL, issvaaccount boolean DEFAULT NULL,
    ismanualsettlement boolean DEFAULT NULL, creditoraccountnumber varchar DEFAULT NULL,
    creditorbank varchar DEFAULT NULL, allowcashin boolean DEFAULT NULL, allowcashout boolean DEFAULT NULL,
    allowm2m boolean DEFAULT NULL, isdocumentsreceived boolean DEFAULT NULL, isdomesticroute boolean DEFAULT NULL,
    islbanonymoussecurehash boolean DEFAULT NULL, islbanonymoussecurehashversiontwo boolean DEFAULT NULL,
    isterminalsactive boolean DEFAULT NULL, qrlink boolean DEFAULT NULL)
RETURNS int AS $$
    INSERT INTO Merchant (MerchantId, MerchantName, MerchantNameAr, BankId, AggregatorId, AggregatorAccountId, MerchantParentId,
    IsAggregator, IsSettledByAggregator, SubMerchnatSettledTypeId, AcquirerId, CategoryCodeId, CommercialRegNo,
    ContractRefNo, ContactPersonName, ContactPersonNationalId, ContactPersonPhone, Address1, Address2, CountryId,
    StateId, Lat, Lang, Logo, SettlementId, BankMDRTemplateId, IsMDRExp, TransactionLimitId, BulkMerchantMasterId,
    CanRefund, IsDeleted, CreationDate, LastUpdateDate, MerchantSecureKey, NotifyURL, NotifySecretKey,
    MerchantPayLinkUrl, TermsAndConditions, TermsAndConditionsEnabled, Enforce3DSecure, AmountEnforce3DS,
    IsDeclineNot3DS, IsAuthCapture, IsAuthCaptureCyberSource, IsAuthCaptureEPG, IsAuthCaptureMPGS,
    IsAuthCaptureOneShotMPGS, IsCyberSource, IsEPG, EPGAccountId, IsMIGS, IsMPGS, IsMeeza, IsMeezaPreAuth,
    IsSingleMessageForMeeza, IsDRAVOLIN, IsTouchPoint, TouchPointAccountId, TokenizationAccountId, ApplePayAccountId, IsCYDAREL,
    CYDARELAccountId, IsmVisa, mVisaAccountId, IsSetmVisaBinRange, MasterPathAccountId, IsTahweel, WalletAccountId,
    IsMoMoPay, MomoPayAccountId, IsInvoiceCloud, IsPayLink, IsPayMobEnabled, IsPresentment, IsMerchantApp,
    IsMobileSDK, IsR2PBulk, VPOSEnabled, YallaPay, IsSVAAccount, IsManualSettlement, CreditorAccountNumber,
    CreditorBank, AllowCashIn, AllowCashOut, AllowM2M, IsDocumentsReceived, IsDomesticRoute, IsLBAnonymousSecureHash,
    IsLBAnonymousSecureHashVersionTwo, IsTerminalsActive, QRLink)
    VALUES (coalesce(merchantid, 0), merchantname, merchantnamear, bankid, aggregatorid, aggregatoraccountid,
    merchantparentid, coalesce(isaggregator, false), coalesce(issettledbyaggregator, false),
    submerchnatsettledtypeid, acquirerid, categorycodeid, commercialregno, contractrefno, contactpersonname,
    contactpersonnationalid, contactpersonphone, address1, address2, countryid, stateid, lat, lang, logo,
    settlementid, bankmdrtemplateid, coalesce(ismdrexp, false), transactionlimitid, bulkmerchantmasterid, canrefund,
    coalesce(isdeleted, false), coalesce(creationdate, now()), lastupdatedate, merchantsecurekey, notifyurl,
    notifysecretkey, merchantpaylinkurl, termsandconditions, coalesce(termsandconditionsenabled, false),
    coalesce(enforce3dsecure, false), amountenforce3ds, coalesce(isdeclinenot3ds, false), coalesce(isauthcapture,
    false), coalesce(isauthcapturecybersource, false), coalesce(isauthcaptureepg, false), coalesce(isauthcapturempgs,
    false), coalesce(isauthcaptureoneshotmpgs, false), coalesce(iscybersource, false), coalesce(isepg, false),
    epgaccountid, coalesce(ismigs, false), coalesce(ismpgs, false), coalesce(ismeeza, false),
    coalesce(ismeezapreauth, false), coalesce(issinglemessageformeeza, false), coalesce(isdravolin, false),
    coalesce(istouchpoint, false), touchpointaccountid, tokenizationaccountid, applepayaccountid, coalesce(iscydarel, false),
    cydarelaccountid, coalesce(ismvisa, false), mvisaaccountid, coalesce(issetmvisabinrange, false),
    masterpathaccountid, coalesce(istahweel, false), walletaccountid, coalesce(ismomopay, false), momopayaccountid,
    coalesce(isinvoicecloud, false), coalesce(ispaylink, false), coalesce(ispaymobenabled, false),
    coalesce(ispresentment, false), coalesce(ismerchantapp, false), coalesce(ismobilesdk, false), coalesce(isr2pbulk,
    false), coalesce(vposenabled, false), coalesce(yallapay, false), coalesce(issvaaccount, false),
    coalesce(ismanualsettlement, false), creditoraccountnumber, creditorbank, coalesce(allowcashin, false),
    coalesce(allowcashout, false), coalesce(allowm2m, false), coalesce(isdocumentsreceived, false),
    coalesce(isdomesticroute, false), coalesce(islbanonymoussecurehash, false),
    coalesce(islbanonymoussecurehashversiontwo, false), coalesce(isterminalsactive, true), coalesce(qrlink, false))
    RETURNING MerchantRefId
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MerchantUpdate(merchantrefid int DEFAULT NULL,
    merchantid numeric DEFAULT NULL, merchantname varchar DEFAULT NULL, merchantnamear varchar DEFAULT NULL,
    bankid bigint DEFAULT NULL, aggregatorid int DEFAULT NULL, aggregatoraccountid bigint DEFAULT NULL,
    merchantparentid int DEFAULT NULL, isaggregator boolean DEFAULT NULL, issettledbyaggregator boolean DEFAULT NULL,
    submerchnatsettledtypeid int DEFAULT NULL, acquirerid varchar DEFAULT NULL, categorycodeid int DEFAULT NULL,
    commercialregno varchar DEFAULT NULL, contractrefno varchar DEFAULT NULL, contactpersonname varchar DEFAULT NULL,
    contactpersonnationalid varchar DEFAULT NULL, contactpersonphone varchar DEFAULT NULL,
    address1 varchar DEFAULT NULL, address2 varchar DEFAULT NULL, countryid bigint DEFAULT NULL,
    stateid bigint DEFAULT NULL, lat double precision DEFAULT NULL, lang varchar DEFAULT NULL,
    logo bytea DEFAULT NULL, settlementid int DEFAULT NULL, bankmdrtemplateid bigint DEFAULT NULL,
    ismdrexp boolean DEFAULT NULL, transactionlimitid bigint DEFAULT NULL, bulkmerchantmasterid bigint DEFAULT NULL,
    canrefund boolean DEFAULT NULL, isdeleted boolean DEFAULT NULL, creationdate timestamp DEFAULT NULL,
    lastupdatedate timestamp DEFAULT NULL, merchantsecurekey text DEFAULT NULL, notifyurl text DEFAULT NULL,
    notifysecretkey text DEFAULT NULL, merchantpaylinkurl text DEFAULT NULL, termsandconditions text DEFAULT NULL,
    termsandconditionsenabled boolean DEFAULT NULL, enforce3dsecure boolean DEFAULT NULL,
    amountenforce3ds numeric DEFAULT NULL, isdeclinenot3ds boolean DEFAULT NULL, isauthcapture boolean DEFAULT NULL,
    isauthcapturecybersource boolean DEFAULT NULL, isauthcaptureepg boolean DEFAULT NULL,
    isauthcapturempgs boolean DEFAULT NULL, isauthcaptureoneshotmpgs boolean DEFAULT NULL,
    iscybersource boolean DEFAULT NULL, isepg boolean DEFAULT NULL, epgaccountid bigint DEFAULT NULL,
    ismigs boolean DEFAULT NULL, ismpgs boolean DEFAULT NULL, ismeeza boolean DEFAULT NULL,
    ismeezapreauth boolean DEFAULT NULL, issinglemessageformeeza boolean DEFAULT NULL,
    isdravolin boolean DEFAULT NULL, istouchpoint boolean DEFAULT NULL, touchpointaccountid bigint DEFAULT NULL,
    tokenizationaccountid bigint DEFAULT NULL, applepayaccountid bigint DEFAULT NULL, iscydarel boolean DEFAULT NULL, cydarelaccountid bigint DEFAULT NULL,
    ismvisa boolean DEFAULT NULL, mvisaaccountid bigint DEFAULT NULL, issetmvisabinrange boolean DEFAULT NULL,
    masterpathaccountid bigint DEFAULT NULL, istahweel boolean DEFAULT NULL, walletaccountid bigint DEFAULT NULL,
    ismomopay boolean DEFAULT NULL, momopayaccountid bigint DEFAULT NULL, isinvoicecloud boolean DEFAULT NULL,
    ispaylink boolean DEFAULT NULL, ispaymobenabled boolean DEFAULT NULL, ispresentment boolean DEFAULT NULL,
    ismerchantapp boolean DEFAULT NULL, ismobilesdk boolean DEFAULT NULL, isr2pbulk boolean DEFAULT NULL,
    vposenabled boolean DEFAULT NULL, yallapay boolean DEFAULT NULL, issvaaccount boolean DEFAULT NULL,
    ismanualsettlement boolean DEFAULT NULL, creditoraccountnumber varchar DEFAULT NULL,
    creditorbank varchar DEFAULT NULL, allowcashin boolean DEFAULT NULL, allowcashout boolean DEFAULT NULL,
    allowm2m boolean DEFAULT NULL, isdocumentsreceived boolean DEFAULT NULL, isdomesticroute boolean DEFAULT NULL,
    islbanonymoussecurehash boolean DEFAULT NULL, islbanonymoussecurehashversiontwo boolean DEFAULT NULL,
    isterminalsactive boolean DEFAULT NULL, qrlink boolean DEFAULT NULL)
RETURNS SETOF int AS $$
    UPDATE Merchant m
    SET MerchantId = coalesce(solranex_MerchantUpdate.merchantid, 0),
        MerchantName = solranex_MerchantUpdate.merchantname, MerchantNameAr = solranex_MerchantUpdate.merchantnamear,
        BankId = solranex_MerchantUpdate.bankid, AggregatorId = solranex_MerchantUpdate.aggregatorid,
        AggregatorAccountId = solranex_MerchantUpdate.aggregatoraccountid,
        MerchantParentId = solranex_MerchantUpdate.merchantparentid,
        IsAggregator = coalesce(solranex_MerchantUpdate.isaggregator, false),
        IsSettledByAggregator = coalesce(solranex_MerchantUpdate.issettledbyaggregator, false),
        SubMerchnatSettledTypeId = solranex_MerchantUpdate.submerchnatsettledtypeid,
        AcquirerId = solranex_MerchantUpdate.acquirerid, CategoryCodeId = solranex_MerchantUpdate.categorycodeid,
        CommercialRegNo = solranex_MerchantUpdate.commercialregno,
        ContractRefNo = solranex_MerchantUpdate.contractrefno,
        ContactPersonName = solranex_MerchantUpdate.contactpersonname,
        ContactPersonNationalId = solranex_MerchantUpdate.contactpersonnationalid,
        ContactPersonPhone = solranex_MerchantUpdate.contactpersonphone, Address1 = solranex_MerchantUpdate.address1,
        Address2 = solranex_MerchantUpdate.address2, CountryId = solranex_MerchantUpdate.countryid,
        StateId = solranex_MerchantUpdate.stateid, Lat = solranex_MerchantUpdate.lat,
        Lang = solranex_MerchantUpdate.lang, Logo = solranex_MerchantUpdate.logo,
        SettlementId = solranex_MerchantUpdate.settlementid,
        BankMDRTemplateId = solranex_MerchantUpdate.bankmdrtemplateid,
        IsMDRExp = coalesce(solranex_MerchantUpdate.ismdrexp, false),
        TransactionLimitId = solranex_MerchantUpdate.transactionlimitid,
        BulkMerchantMasterId = solranex_MerchantUpdate.bulkmerchantmasterid,
        CanRefund = solranex_MerchantUpdate.canrefund, IsDeleted = coalesce(solranex_MerchantUpdate.isdeleted,
        false), CreationDate = coalesce(solranex_MerchantUpdate.creationdate, m.CreationDate),
        LastUpdateDate = coalesce(solranex_MerchantUpdate.lastupdatedate, now()),
        MerchantSecureKey = solranex_MerchantUpdate.merchantsecurekey, NotifyURL = solranex_MerchantUpdate.notifyurl,
        NotifySecretKey = solranex_MerchantUpdate.notifysecretkey,
        MerchantPayLinkUrl = solranex_MerchantUpdate.merchantpaylinkurl,
        TermsAndConditions = solranex_MerchantUpdate.termsandconditions,
        TermsAndConditionsEnabled = coalesce(solranex_MerchantUpdate.termsandconditionsenabled, false),
        Enforce3DSecure = coalesce(solranex_MerchantUpdate.enforce3dsecure, false),
        AmountEnforce3DS = solranex_MerchantUpdate.amountenforce3ds,
        IsDeclineNot3DS = coalesce(solranex_MerchantUpdate.isdeclinenot3ds, false),
        IsAuthCapture = coalesce(solranex_MerchantUpdate.isauthcapture, false),
        IsAuthCaptureCyberSource = coalesce(solranex_MerchantUpdate.isauthcapturecybersource, false),
        IsAuthCaptureEPG = coalesce(solranex_MerchantUpdate.isauthcaptureepg, false),
        IsAuthCaptureMPGS = coalesce(solranex_MerchantUpdate.isauthcapturempgs, false),
        IsAuthCaptureOneShotMPGS = coalesce(solranex_MerchantUpdate.isauthcaptureoneshotmpgs, false),
        IsCyberSource = coalesce(solranex_MerchantUpdate.iscybersource, false),
        IsEPG = coalesce(solranex_MerchantUpdate.isepg, false), EPGAccountId = solranex_MerchantUpdate.epgaccountid,
        IsMIGS = coalesce(solranex_MerchantUpdate.ismigs, false), IsMPGS = coalesce(solranex_MerchantUpdate.ismpgs,
        false), IsMeeza = coalesce(solranex_MerchantUpdate.ismeeza, false),
        IsMeezaPreAuth = coalesce(solranex_MerchantUpdate.ismeezapreauth, false),
        IsSingleMessageForMeeza = coalesce(solranex_MerchantUpdate.issinglemessageformeeza, false),
        IsDRAVOLIN = coalesce(solranex_MerchantUpdate.isdravolin, false),
        IsTouchPoint = coalesce(solranex_MerchantUpdate.istouchpoint, false),
        TouchPointAccountId = solranex_MerchantUpdate.touchpointaccountid,
        TokenizationAccountId = solranex_MerchantUpdate.tokenizationaccountid,
        ApplePayAccountId = solranex_MerchantUpdate.applepayaccountid,
        IsCYDAREL = coalesce(solranex_MerchantUpdate.iscydarel, false),
        CYDARELAccountId = solranex_MerchantUpdate.cydarelaccountid,
        IsmVisa = coalesce(solranex_MerchantUpdate.ismvisa, false),
        mVisaAccountId = solranex_MerchantUpdate.mvisaaccountid,
        IsSetmVisaBinRange = coalesce(solranex_MerchantUpdate.issetmvisabinrange, false),
        MasterPathAccountId = solranex_MerchantUpdate.masterpathaccountid,
        IsTahweel = coalesce(solranex_MerchantUpdate.istahweel, false),
        WalletAccountId = solranex_MerchantUpdate.walletaccountid,
        IsMoMoPay = coalesce(solranex_MerchantUpdate.ismomopay, false),
        MomoPayAccountId = solranex_MerchantUpdate.momopayaccountid,
        IsInvoiceCloud = coalesce(solranex_MerchantUpdate.isinvoicecloud, false),
        IsPayLink = coalesce(solranex_MerchantUpdate.ispaylink, false),
        IsPayMobEnabled = coalesce(solranex_MerchantUpdate.ispaymobenabled, false),
        IsPresentment = coalesce(solranex_MerchantUpdate.ispresentment, false),
        IsMerchantApp = coalesce(solranex_MerchantUpdate.ismerchantapp, false),
        IsMobileSDK = coalesce(solranex_MerchantUpdate.ismobilesdk, false),
        IsR2PBulk = coalesce(solranex_MerchantUpdate.isr2pbulk, false),
        VPOSEnabled = coalesce(solranex_MerchantUpdate.vposenabled, false),
        YallaPay = coalesce(solranex_MerchantUpdate.yallapay, false),
        IsSVAAccount = coalesce(solranex_MerchantUpdate.issvaaccount, false),
        IsManualSettlement = coalesce(solranex_MerchantUpdate.ismanualsettlement, false),
        CreditorAccountNumber = solranex_MerchantUpdate.creditoraccountnumber,
        CreditorBank = solranex_MerchantUpdate.creditorbank,
        AllowCashIn = coalesce(solranex_MerchantUpdate.allowcashin, false),
        AllowCashOut = coalesce(solranex_MerchantUpdate.allowcashout, false),
        AllowM2M = coalesce(solranex_MerchantUpdate.allowm2m, false),
        IsDocumentsReceived = coalesce(solranex_MerchantUpdate.isdocumentsreceived, false),
        IsDomesticRoute = coalesce(solranex_MerchantUpdate.isdomesticroute, false),
        IsLBAnonymousSecureHash = coalesce(solranex_MerchantUpdate.islbanonymoussecurehash, false),
        IsLBAnonymousSecureHashVersionTwo = coalesce(solranex_MerchantUpdate.islbanonymoussecurehashversiontwo,
        false), IsTerminalsActive = coalesce(solranex_MerchantUpdate.isterminalsactive, true),
        QRLink = coalesce(solranex_MerchantUpdate.qrlink, false)
    WHERE m.MerchantRefId = solranex_MerchantUpdate.merchantrefid
    RETURNING m.MerchantRefId
$$ LANGUAGE sql;

-- issue 17: the merchant's MPGS account on the bank's host that a transaction is sent to.
CREATE OR REPLACE FUNCTION solranex_MPGSAccountSelectByMerchantRefId_Trxn(merchantrefid bigint DEFAULT NULL,
    bankid bigint DEFAULT NULL, hostrefid bigint DEFAULT NULL)
RETURNS TABLE (Id bigint, UserName varchar, Password varchar, URL varchar, MerchantName varchar, MerchantRefId bigint,
    IsDeleted boolean, BankHostId bigint, IsSubMerchant boolean, BankId bigint, HostRefId bigint, HostName varchar) AS $$
    SELECT a.Id, a.UserName, a.Password, a.URL, a.MerchantName, a.MerchantRefId, a.IsDeleted, a.BankHostId, a.IsSubMerchant,
        bh.BankId, bh.HostRefId::bigint, h.HostName
    FROM MPGSAccount a JOIN BankHost bh ON bh.Id = a.BankHostId LEFT JOIN Host h ON h.HostRefId = bh.HostRefId
    WHERE a.MerchantRefId = solranex_MPGSAccountSelectByMerchantRefId_Trxn.merchantrefid AND NOT a.IsDeleted
      AND (coalesce(solranex_MPGSAccountSelectByMerchantRefId_Trxn.bankid, 0) = 0 OR bh.BankId = solranex_MPGSAccountSelectByMerchantRefId_Trxn.bankid)
      AND (solranex_MPGSAccountSelectByMerchantRefId_Trxn.hostrefid IS NULL OR bh.HostRefId = solranex_MPGSAccountSelectByMerchantRefId_Trxn.hostrefid)
    ORDER BY a.Id LIMIT 1
$$ LANGUAGE sql;

-- (issue 23) How many of the bank's merchants were active in the period: their approved transactions reach the threshold
-- in count (activityiscount) or in amount.
CREATE OR REPLACE FUNCTION solranex_MerchantActiveCount(bankid bigint DEFAULT NULL, datefrom timestamp DEFAULT NULL,
    dateto timestamp DEFAULT NULL, activityiscount boolean DEFAULT true, activitytransactionthreshold numeric DEFAULT 1)
RETURNS int AS $$
    SELECT count(*)::int FROM (
        SELECT m.MerchantRefId FROM Merchant m JOIN Transactions t ON t.MerchantRefId = m.MerchantRefId
        WHERE m.BankId = $1 AND NOT m.IsDeleted AND t.ResponseCode = 0 AND t.Date BETWEEN $2 AND $3
        GROUP BY m.MerchantRefId
        HAVING (CASE WHEN $4 THEN count(*) ELSE coalesce(sum(t.Amount), 0) END) >= $5) active
$$ LANGUAGE sql;

-- issue 14: the merchant search (MerchantDBHelper.SearchMerchants) and the next free merchant id of a range.
-- IsActive is the merchant's IsTerminalsActive; TotalCount is the number of merchants the search names.
CREATE OR REPLACE FUNCTION solranex_MerchantSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, bankid bigint DEFAULT NULL, merchantrefid bigint DEFAULT NULL,
    merchantid numeric DEFAULT NULL, name varchar DEFAULT NULL, acquirerid varchar DEFAULT NULL, categorycodeid int DEFAULT NULL,
    isactive boolean DEFAULT NULL, isdeleted boolean DEFAULT NULL, merchantparentid int DEFAULT NULL, aggregatorid bigint DEFAULT NULL,
    bulkmerchantmasterid bigint DEFAULT NULL, nationalid varchar DEFAULT NULL, isdocumentsreceived boolean DEFAULT NULL,
    terminalnodeid int DEFAULT NULL, creationdatefrom timestamp DEFAULT NULL, creationdateto timestamp DEFAULT NULL,
    updateddatefrom timestamp DEFAULT NULL, updateddateto timestamp DEFAULT NULL)
RETURNS TABLE (MerchantRefId int, MerchantId numeric, MerchantName varchar, BankId bigint, BankName varchar,
    AcquirerId varchar, CategoryCodeName varchar, ContactPersonName varchar, ContactPersonPhone varchar, TemplateName varchar,
    IsTerminalsActive boolean, IsDeleted boolean, CreationDate timestamp, LastUpdateDate timestamp, TotalCount int) AS $$
    SELECT m.MerchantRefId, m.MerchantId, m.MerchantName, m.BankId, b.Name, m.AcquirerId, c.CatName, m.ContactPersonName,
           m.ContactPersonPhone, t.TemplateName, m.IsTerminalsActive, m.IsDeleted, m.CreationDate, m.LastUpdateDate,
           (count(*) OVER ())::int
    FROM Merchant m
    LEFT JOIN Bank b ON b.Id = m.BankId
    LEFT JOIN MerchantCategoryCode c ON c.Id = m.CategoryCodeId
    LEFT JOIN BankMDRTemplate t ON t.Id = m.BankMDRTemplateId
    WHERE (coalesce(solranex_MerchantSearch.bankid, 0) = 0 OR m.BankId = solranex_MerchantSearch.bankid)
      AND (coalesce(solranex_MerchantSearch.merchantrefid, 0) = 0 OR m.MerchantRefId = solranex_MerchantSearch.merchantrefid)
      AND (coalesce(solranex_MerchantSearch.merchantid, 0) = 0 OR m.MerchantId = solranex_MerchantSearch.merchantid)
      AND (nullif(solranex_MerchantSearch.name, '') IS NULL OR m.MerchantName ILIKE '%' || solranex_MerchantSearch.name || '%'
           OR m.MerchantNameAr ILIKE '%' || solranex_MerchantSearch.name || '%')
      AND (nullif(solranex_MerchantSearch.acquirerid, '') IS NULL OR m.AcquirerId ILIKE '%' || solranex_MerchantSearch.acquirerid || '%')
      AND (coalesce(solranex_MerchantSearch.categorycodeid, 0) = 0 OR m.CategoryCodeId = solranex_MerchantSearch.categorycodeid)
      AND (solranex_MerchantSearch.isactive IS NULL OR m.IsTerminalsActive = solranex_MerchantSearch.isactive)
      AND (solranex_MerchantSearch.isdeleted IS NULL OR m.IsDeleted = solranex_MerchantSearch.isdeleted)
      AND (coalesce(solranex_MerchantSearch.merchantparentid, 0) = 0 OR m.MerchantParentId = solranex_MerchantSearch.merchantparentid)
      AND (coalesce(solranex_MerchantSearch.aggregatorid, 0) = 0 OR m.AggregatorId = solranex_MerchantSearch.aggregatorid)
      AND (coalesce(solranex_MerchantSearch.bulkmerchantmasterid, 0) = 0 OR m.BulkMerchantMasterId = solranex_MerchantSearch.bulkmerchantmasterid)
      AND (nullif(solranex_MerchantSearch.nationalid, '') IS NULL OR m.ContactPersonNationalId = solranex_MerchantSearch.nationalid)
      AND (solranex_MerchantSearch.isdocumentsreceived IS NULL OR m.IsDocumentsReceived = solranex_MerchantSearch.isdocumentsreceived)
      AND (coalesce(solranex_MerchantSearch.terminalnodeid, 0) = 0 OR EXISTS (SELECT 1 FROM TerminalMerchant tm
           WHERE tm.MerchantRefId = m.MerchantRefId AND tm.NodeId = solranex_MerchantSearch.terminalnodeid))
      AND (solranex_MerchantSearch.creationdatefrom IS NULL OR m.CreationDate >= solranex_MerchantSearch.creationdatefrom)
      AND (solranex_MerchantSearch.creationdateto IS NULL OR m.CreationDate < solranex_MerchantSearch.creationdateto + interval '1 day')
      AND (solranex_MerchantSearch.updateddatefrom IS NULL OR m.LastUpdateDate >= solranex_MerchantSearch.updateddatefrom)
      AND (solranex_MerchantSearch.updateddateto IS NULL OR m.LastUpdateDate < solranex_MerchantSearch.updateddateto + interval '1 day')
    ORDER BY
        CASE WHEN lower(sortdir) = 'desc' THEN NULL ELSE
            CASE lower(sortcol) WHEN 'merchantname' THEN m.MerchantName WHEN 'acquirerid' THEN m.AcquirerId WHEN 'bankname' THEN b.Name END END ASC,
        CASE WHEN lower(sortdir) = 'desc' THEN
            CASE lower(sortcol) WHEN 'merchantname' THEN m.MerchantName WHEN 'acquirerid' THEN m.AcquirerId WHEN 'bankname' THEN b.Name END END DESC,
        CASE WHEN lower(sortdir) = 'desc' THEN NULL ELSE
            CASE lower(sortcol) WHEN 'merchantid' THEN m.MerchantId END END ASC,
        CASE WHEN lower(sortdir) = 'desc' THEN
            CASE lower(sortcol) WHEN 'merchantid' THEN m.MerchantId END END DESC,
        CASE WHEN lower(sortdir) = 'asc' THEN m.MerchantRefId ELSE -m.MerchantRefId END
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

-- The first merchant id of the range that no merchant (a deleted one too) has; 0 when the range is full.
CREATE OR REPLACE FUNCTION solranex_MerchantSelectNewMerchantId(rangefrom numeric DEFAULT NULL, rangeto numeric DEFAULT NULL)
RETURNS numeric AS $$
    SELECT coalesce((SELECT min(n) FROM (SELECT rangefrom AS n UNION ALL SELECT m.MerchantId + 1 FROM Merchant m
                     WHERE m.MerchantId BETWEEN rangefrom AND rangeto) c
                     WHERE n <= rangeto AND NOT EXISTS (SELECT 1 FROM Merchant x WHERE x.MerchantId = c.n)), 0)
$$ LANGUAGE sql;

-- A merchant's documents (MerchantDocumentsDBHelper), its branches (MerchantBranchDBHelper), transaction limits
-- (TransactionLimitDBHelper), settlement account and MDR (MerchantSettlementDBHelper, MerchantMDRDBHelper), its lock
-- while a change waits for approval (MerchantDataDBHelper) and its category code (MerchantCategoryCodeDBHelper).
CREATE OR REPLACE FUNCTION solranex_MerchantDocumentsSelectByMerchantRefID(merchantrefid bigint DEFAULT NULL)
RETURNS SETOF MerchantDocuments AS $$
    SELECT * FROM MerchantDocuments d WHERE d.MerchantRefID = solranex_MerchantDocumentsSelectByMerchantRefID.merchantrefid
    ORDER BY d.DocumentId
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MerchantDocumentsInsert(merchantrefid bigint DEFAULT NULL, filepath varchar DEFAULT NULL,
    filename varchar DEFAULT NULL, creationdate timestamp DEFAULT NULL, lastupdatedate timestamp DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO MerchantDocuments (MerchantRefID, FilePath, FileName, CreationDate, LastUpdateDate)
    VALUES (merchantrefid, filepath, filename, coalesce(nullif(creationdate, '0001-01-01'), now()), lastupdatedate)
    RETURNING DocumentId
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MerchantDocumentsUpdate(documentid bigint DEFAULT NULL, merchantrefid bigint DEFAULT NULL,
    filepath varchar DEFAULT NULL, filename varchar DEFAULT NULL, lastupdatedate timestamp DEFAULT NULL, isdeleted boolean DEFAULT false)
RETURNS SETOF bigint AS $$
    UPDATE MerchantDocuments d
    SET FilePath = solranex_MerchantDocumentsUpdate.filepath, FileName = solranex_MerchantDocumentsUpdate.filename,
        LastUpdateDate = coalesce(solranex_MerchantDocumentsUpdate.lastupdatedate, now()),
        IsDeleted = coalesce(solranex_MerchantDocumentsUpdate.isdeleted, false)
    WHERE d.DocumentId = solranex_MerchantDocumentsUpdate.documentid
    RETURNING d.DocumentId
$$ LANGUAGE sql;

-- Branches with their merchant's name and bank (SearchMerchantBranch); a branch of a merchant by code or name.
CREATE OR REPLACE FUNCTION solranex_MerchantBranchSelect(id bigint DEFAULT NULL)
RETURNS TABLE (Id bigint, Code varchar, Name varchar, Address varchar, InsertionDate timestamp, UpdateDate timestamp,
    MerchantRefId bigint, IsDeleted boolean, CanRefund boolean, DeletionDate timestamp, StateCityId bigint, BankId bigint,
    MerchantName varchar) AS $$
    SELECT mb.Id, mb.Code, mb.Name, mb.Address, mb.InsertionDate, mb.UpdateDate, mb.MerchantRefId, mb.IsDeleted, mb.CanRefund,
           mb.DeletionDate, mb.StateCityId, m.BankId, m.MerchantName
    FROM MerchantBranch mb JOIN Merchant m ON m.MerchantRefId = mb.MerchantRefId
    WHERE solranex_MerchantBranchSelect.id IS NULL OR mb.Id = solranex_MerchantBranchSelect.id
    ORDER BY mb.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MerchantBranchSelectByCodeOrName(merchantrefid bigint DEFAULT NULL, code varchar DEFAULT NULL,
    name varchar DEFAULT NULL)
RETURNS TABLE (Id bigint, Code varchar, Name varchar, Address varchar, InsertionDate timestamp, UpdateDate timestamp,
    MerchantRefId bigint, IsDeleted boolean, CanRefund boolean, DeletionDate timestamp, StateCityId bigint, BankId bigint,
    MerchantName varchar) AS $$
    SELECT b.* FROM solranex_MerchantBranchSelect(NULL) b
    WHERE b.MerchantRefId = solranex_MerchantBranchSelectByCodeOrName.merchantrefid AND NOT b.IsDeleted
      AND (nullif(solranex_MerchantBranchSelectByCodeOrName.code, '') IS NULL OR lower(b.Code) = lower(solranex_MerchantBranchSelectByCodeOrName.code))
      AND (nullif(solranex_MerchantBranchSelectByCodeOrName.name, '') IS NULL OR lower(b.Name) = lower(solranex_MerchantBranchSelectByCodeOrName.name))
    LIMIT 1
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MerchantBranchSelectByMerchatRefId(merchantrefid bigint DEFAULT NULL)
RETURNS SETOF MerchantBranch AS $$
    SELECT * FROM MerchantBranch mb WHERE mb.MerchantRefId = solranex_MerchantBranchSelectByMerchatRefId.merchantrefid
      AND NOT mb.IsDeleted ORDER BY mb.Name
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MerchantBranchInsert(merchantrefid bigint DEFAULT NULL, code varchar DEFAULT NULL,
    name varchar DEFAULT NULL, isdeleted boolean DEFAULT false, address varchar DEFAULT NULL, insertiondate timestamp DEFAULT NULL,
    updatedate timestamp DEFAULT NULL, canrefund boolean DEFAULT NULL, statecityid bigint DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO MerchantBranch (MerchantRefId, Code, Name, IsDeleted, Address, InsertionDate, UpdateDate, CanRefund, StateCityId)
    VALUES (merchantrefid, code, name, coalesce(isdeleted, false), address, coalesce(insertiondate, now()), updatedate, canrefund,
            statecityid)
    RETURNING Id
$$ LANGUAGE sql;

-- The merchant and insertion date of a branch do not change.
CREATE OR REPLACE FUNCTION solranex_MerchantBranchUpdate(id bigint DEFAULT NULL, code varchar DEFAULT NULL, name varchar DEFAULT NULL,
    isdeleted boolean DEFAULT false, address varchar DEFAULT NULL, insertiondate timestamp DEFAULT NULL,
    updatedate timestamp DEFAULT NULL, canrefund boolean DEFAULT NULL, deletiondate timestamp DEFAULT NULL,
    statecityid bigint DEFAULT NULL)
RETURNS SETOF bigint AS $$
    UPDATE MerchantBranch mb
    SET Code = solranex_MerchantBranchUpdate.code, Name = solranex_MerchantBranchUpdate.name,
        IsDeleted = coalesce(solranex_MerchantBranchUpdate.isdeleted, false), Address = solranex_MerchantBranchUpdate.address,
        UpdateDate = coalesce(solranex_MerchantBranchUpdate.updatedate, now()), CanRefund = solranex_MerchantBranchUpdate.canrefund,
        DeletionDate = solranex_MerchantBranchUpdate.deletiondate, StateCityId = solranex_MerchantBranchUpdate.statecityid
    WHERE mb.Id = solranex_MerchantBranchUpdate.id
    RETURNING mb.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MerchantBranchSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, merchantrefid bigint DEFAULT NULL, bankid bigint DEFAULT NULL,
    name varchar DEFAULT NULL, code varchar DEFAULT NULL, aggregatorid bigint DEFAULT NULL, isdeleted boolean DEFAULT NULL)
RETURNS TABLE (Id bigint, Code varchar, Name varchar, Address varchar, InsertionDate timestamp, UpdateDate timestamp,
    MerchantRefId bigint, IsDeleted boolean, CanRefund boolean, DeletionDate timestamp, StateCityId bigint, MerchantName varchar,
    TotalCount int) AS $$
    SELECT mb.Id, mb.Code, mb.Name, mb.Address, mb.InsertionDate, mb.UpdateDate, mb.MerchantRefId, mb.IsDeleted, mb.CanRefund,
           mb.DeletionDate, mb.StateCityId, m.MerchantName, (count(*) OVER ())::int
    FROM MerchantBranch mb JOIN Merchant m ON m.MerchantRefId = mb.MerchantRefId
    WHERE (coalesce(solranex_MerchantBranchSearch.merchantrefid, 0) = 0 OR mb.MerchantRefId = solranex_MerchantBranchSearch.merchantrefid)
      AND (coalesce(solranex_MerchantBranchSearch.bankid, 0) = 0 OR m.BankId = solranex_MerchantBranchSearch.bankid)
      AND (coalesce(solranex_MerchantBranchSearch.aggregatorid, 0) = 0 OR m.AggregatorId = solranex_MerchantBranchSearch.aggregatorid)
      AND (nullif(solranex_MerchantBranchSearch.name, '') IS NULL OR mb.Name ILIKE '%' || solranex_MerchantBranchSearch.name || '%')
      AND (nullif(solranex_MerchantBranchSearch.code, '') IS NULL OR mb.Code ILIKE '%' || solranex_MerchantBranchSearch.code || '%')
      AND (solranex_MerchantBranchSearch.isdeleted IS NULL OR mb.IsDeleted = solranex_MerchantBranchSearch.isdeleted)
    ORDER BY
        CASE WHEN lower(sortdir) = 'desc' THEN NULL ELSE
            CASE lower(sortcol) WHEN 'code' THEN mb.Code WHEN 'name' THEN mb.Name WHEN 'merchantname' THEN m.MerchantName END END ASC,
        CASE WHEN lower(sortdir) = 'desc' THEN
            CASE lower(sortcol) WHEN 'code' THEN mb.Code WHEN 'name' THEN mb.Name WHEN 'merchantname' THEN m.MerchantName END END DESC,
        CASE WHEN lower(sortdir) = 'desc' THEN -mb.Id ELSE mb.Id END
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TransactionLimitSelect(id bigint DEFAULT NULL)
RETURNS SETOF TransactionLimit AS $$
    SELECT * FROM TransactionLimit l WHERE l.Id = solranex_TransactionLimitSelect.id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TransactionLimitInsert(mintxnamount numeric DEFAULT 0, maxtxnlimit numeric DEFAULT 0,
    maxtxncountday int DEFAULT 0, txnoperationhourfrom time DEFAULT NULL, txnoperationhourto time DEFAULT NULL,
    dailylimitamount numeric DEFAULT 0, monthlylimitamount numeric DEFAULT 0, maxlimitforaggregator numeric DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO TransactionLimit (MinTxnAmount, MaxTxnLimit, MaxTxnCountDay, TxnOperationHourFrom, TxnOperationHourTo,
        DailyLimitAmount, MonthlyLimitAmount, MaxLimitForAggregator)
    VALUES (coalesce(mintxnamount, 0), coalesce(maxtxnlimit, 0), coalesce(maxtxncountday, 0), txnoperationhourfrom,
        txnoperationhourto, coalesce(dailylimitamount, 0), coalesce(monthlylimitamount, 0), maxlimitforaggregator)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TransactionLimitUpdate(id bigint DEFAULT NULL, mintxnamount numeric DEFAULT 0,
    maxtxnlimit numeric DEFAULT 0, maxtxncountday int DEFAULT 0, txnoperationhourfrom time DEFAULT NULL,
    txnoperationhourto time DEFAULT NULL, dailylimitamount numeric DEFAULT 0, monthlylimitamount numeric DEFAULT 0,
    maxlimitforaggregator numeric DEFAULT NULL)
RETURNS SETOF bigint AS $$
    UPDATE TransactionLimit l
    SET MinTxnAmount = coalesce(solranex_TransactionLimitUpdate.mintxnamount, 0),
        MaxTxnLimit = coalesce(solranex_TransactionLimitUpdate.maxtxnlimit, 0),
        MaxTxnCountDay = coalesce(solranex_TransactionLimitUpdate.maxtxncountday, 0),
        TxnOperationHourFrom = solranex_TransactionLimitUpdate.txnoperationhourfrom,
        TxnOperationHourTo = solranex_TransactionLimitUpdate.txnoperationhourto,
        DailyLimitAmount = coalesce(solranex_TransactionLimitUpdate.dailylimitamount, 0),
        MonthlyLimitAmount = coalesce(solranex_TransactionLimitUpdate.monthlylimitamount, 0),
        MaxLimitForAggregator = solranex_TransactionLimitUpdate.maxlimitforaggregator
    WHERE l.Id = solranex_TransactionLimitUpdate.id
    RETURNING l.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MerchantSettlementSelect(id bigint DEFAULT NULL)
RETURNS SETOF MerchantSettlement AS $$
    SELECT * FROM MerchantSettlement s WHERE s.Id = solranex_MerchantSettlementSelect.id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MerchantSettlementInsert(merchantrefid bigint DEFAULT NULL, settcurrency varchar DEFAULT NULL,
    settcountry varchar DEFAULT NULL, settbankaccnumber varchar DEFAULT NULL, settduration int DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO MerchantSettlement (MerchantRefId, SettCurrency, SettCountry, SettBankAccNumber, SettDuration)
    VALUES (merchantrefid, settcurrency, settcountry, settbankaccnumber, settduration)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MerchantSettlementUpdate(id bigint DEFAULT NULL, merchantrefid bigint DEFAULT NULL,
    settcurrency varchar DEFAULT NULL, settcountry varchar DEFAULT NULL, settbankaccnumber varchar DEFAULT NULL,
    settduration int DEFAULT NULL)
RETURNS SETOF bigint AS $$
    UPDATE MerchantSettlement s
    SET MerchantRefId = coalesce(solranex_MerchantSettlementUpdate.merchantrefid, s.MerchantRefId),
        SettCurrency = solranex_MerchantSettlementUpdate.settcurrency, SettCountry = solranex_MerchantSettlementUpdate.settcountry,
        SettBankAccNumber = solranex_MerchantSettlementUpdate.settbankaccnumber,
        SettDuration = solranex_MerchantSettlementUpdate.settduration
    WHERE s.Id = solranex_MerchantSettlementUpdate.id
    RETURNING s.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION SOLRANEX_MerchantMDRByMerchantSettlementId(id int DEFAULT NULL, terminaltypeid int DEFAULT NULL)
RETURNS SETOF MerchantMDR AS $$
    SELECT * FROM MerchantMDR d WHERE d.MerchantSettlement_Id = SOLRANEX_MerchantMDRByMerchantSettlementId.id
      AND (SOLRANEX_MerchantMDRByMerchantSettlementId.terminaltypeid IS NULL OR d.TerminalTypeId = SOLRANEX_MerchantMDRByMerchantSettlementId.terminaltypeid)
    ORDER BY d.TerminalTypeId, d.MDRType
$$ LANGUAGE sql;

-- The MDR of the sub-merchants of an aggregator (by the aggregator's MerchantRefId).
CREATE OR REPLACE FUNCTION SOLRANEX_MerchantMDRByAggregatorId(id int DEFAULT NULL)
RETURNS SETOF MerchantMDR AS $$
    SELECT d.* FROM MerchantMDR d JOIN Merchant m ON m.SettlementId = d.MerchantSettlement_Id
    WHERE m.AggregatorId = SOLRANEX_MerchantMDRByAggregatorId.id AND NOT m.IsDeleted
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MerchantMDRInsert(mdrtype int DEFAULT NULL, mdrvalue numeric DEFAULT 0,
    maxmdrlimits numeric DEFAULT 0, minmdrlimits numeric DEFAULT 0, merchantsettlement_id int DEFAULT NULL,
    mdrflat numeric DEFAULT 0, terminaltypeid int DEFAULT 0)
RETURNS int AS $$
    INSERT INTO MerchantMDR (MDRType, MDRValue, MaxMDRLimits, MinMDRLimits, MerchantSettlement_Id, MDRFlat, TerminalTypeId)
    VALUES (mdrtype, coalesce(mdrvalue, 0), coalesce(maxmdrlimits, 0), coalesce(minmdrlimits, 0), merchantsettlement_id,
            coalesce(mdrflat, 0), coalesce(terminaltypeid, 0))
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MerchantMDRUpdate(id int DEFAULT NULL, mdrtype int DEFAULT NULL, mdrvalue numeric DEFAULT 0,
    maxmdrlimits numeric DEFAULT 0, minmdrlimits numeric DEFAULT 0, merchantsettlement_id int DEFAULT NULL,
    mdrflat numeric DEFAULT 0, terminaltypeid int DEFAULT 0)
RETURNS SETOF int AS $$
    UPDATE MerchantMDR d
    SET MDRType = solranex_MerchantMDRUpdate.mdrtype, MDRValue = coalesce(solranex_MerchantMDRUpdate.mdrvalue, 0),
        MaxMDRLimits = coalesce(solranex_MerchantMDRUpdate.maxmdrlimits, 0), MinMDRLimits = coalesce(solranex_MerchantMDRUpdate.minmdrlimits, 0),
        MerchantSettlement_Id = solranex_MerchantMDRUpdate.merchantsettlement_id, MDRFlat = coalesce(solranex_MerchantMDRUpdate.mdrflat, 0),
        TerminalTypeId = coalesce(solranex_MerchantMDRUpdate.terminaltypeid, 0)
    WHERE d.Id = solranex_MerchantMDRUpdate.id
    RETURNING d.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MerchantDataSelectByMerchantRefId(merchantrefid bigint DEFAULT NULL)
RETURNS SETOF MerchantData AS $$
    SELECT * FROM MerchantData d WHERE d.MerchantRefId = solranex_MerchantDataSelectByMerchantRefId.merchantrefid
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MerchantDataInsert(merchantrefid bigint DEFAULT NULL, islocked boolean DEFAULT false)
RETURNS bigint AS $$
    INSERT INTO MerchantData (MerchantRefId, IsLocked) VALUES (merchantrefid, coalesce(islocked, false))
    ON CONFLICT (MerchantRefId) DO UPDATE SET IsLocked = excluded.IsLocked
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MerchantDataUpdate(id bigint DEFAULT NULL, merchantrefid bigint DEFAULT NULL,
    islocked boolean DEFAULT false)
RETURNS SETOF bigint AS $$
    UPDATE MerchantData d SET IsLocked = coalesce(solranex_MerchantDataUpdate.islocked, false)
    WHERE d.Id = solranex_MerchantDataUpdate.id RETURNING d.Id
$$ LANGUAGE sql;

-- The rules (MerchantMDRExpTemplate, one a channel) and exceptional MDRs (MerchantMDRExceptionalVM, with the channel of
-- their rule) of a bank MDR template, as a merchant uses them.
CREATE OR REPLACE FUNCTION Solranex_BankMDRTemplateSelectByBankMDRTemplateId(bankmdrtemplateid bigint DEFAULT NULL)
RETURNS SETOF MDRTemplate AS $$
    SELECT * FROM MDRTemplate t WHERE t.BankMDRTemplateId = Solranex_BankMDRTemplateSelectByBankMDRTemplateId.bankmdrtemplateid
    ORDER BY t.ChanelId
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION Solranex_MerchantMDRExceptionalSelectByBankMDRTemplateId(bankmdrtemplateid bigint DEFAULT NULL)
RETURNS TABLE (Id bigint, MDRTemplateId bigint, BinFrom int, BinTo int, DateFrom timestamp, DateTo timestamp,
    AmountFrom numeric, AmountTo numeric, MerchantId text, MerchantCatCodeId text, MDRValue numeric, MaxMDRLimits numeric,
    MinMDRLimits numeric, IsDeleted boolean, CreateDate timestamp, MDRFlat numeric, TahweelScheme varchar,
    InstallmentMonths int, ChanelId int) AS $$
    SELECT e.Id, e.MDRTemplateId, e.BinFrom, e.BinTo, e.DateFrom, e.DateTo, e.AmountFrom, e.AmountTo, e.MerchantId,
           e.MerchantCatCodeId, e.MDRValue, e.MaxMDRLimits, e.MinMDRLimits, e.IsDeleted, e.CreateDate, e.MDRFlat,
           e.TahweelScheme, e.InstallmentMonths, t.ChanelId
    FROM BankMDRExceptional e JOIN MDRTemplate t ON t.Id = e.MDRTemplateId
    WHERE t.BankMDRTemplateId = Solranex_MerchantMDRExceptionalSelectByBankMDRTemplateId.bankmdrtemplateid AND NOT e.IsDeleted
    ORDER BY t.ChanelId, e.Id
$$ LANGUAGE sql;

-- Merchants' balances (ShadowBalanceDBHelper, AMSTransactionsDBHelper): the shadow balance and the movements (AMS)
-- behind it (solranex_UpdateShadowBalance: ShadowBalance.sql, solranex_AMSTransactionInsert: Transaction.sql).
CREATE OR REPLACE FUNCTION solranex_GetShadowBalance(merchantrefid int DEFAULT NULL)
RETURNS SETOF ShadowBalance AS $$
    SELECT * FROM ShadowBalance s WHERE s.MerchantRefId = solranex_GetShadowBalance.merchantrefid
$$ LANGUAGE sql;

-- The merchants (one when merchantrefid is given) with their shadow balance and the sum of their AMS movements.
CREATE OR REPLACE FUNCTION solranex_GetMerchantBalance(merchantrefid bigint DEFAULT NULL)
RETURNS TABLE (MerchantRefId bigint, MerchantId varchar, MerchantName varchar, shadowBalance numeric, amsBalance numeric,
    TotalCount int) AS $$
    SELECT m.MerchantRefId::bigint, m.MerchantId::varchar, m.MerchantName, coalesce(s.CurrentBalance, 0),
           coalesce((SELECT sum(a.NetAmount) FROM AMSTransactions a WHERE a.MerchantRefID = m.MerchantRefId), 0),
           (count(*) OVER ())::int
    FROM Merchant m LEFT JOIN ShadowBalance s ON s.MerchantRefId = m.MerchantRefId
    WHERE NOT m.IsDeleted
      AND (coalesce(solranex_GetMerchantBalance.merchantrefid, 0) = 0 OR m.MerchantRefId = solranex_GetMerchantBalance.merchantrefid)
    ORDER BY m.MerchantName, m.MerchantRefId
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_GetMerchantNegativeBalance(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, bankid bigint DEFAULT NULL, merchantrefid bigint DEFAULT NULL)
RETURNS TABLE (MerchantRefId bigint, MerchantId varchar, MerchantName varchar, shadowBalance numeric, amsBalance numeric,
    TotalCount int) AS $$
    SELECT b.MerchantRefId, b.MerchantId, b.MerchantName, b.shadowBalance, b.amsBalance, (count(*) OVER ())::int
    FROM solranex_GetMerchantBalance(solranex_GetMerchantNegativeBalance.merchantrefid) b
    JOIN Merchant m ON m.MerchantRefId = b.MerchantRefId
    WHERE b.shadowBalance < 0
      AND (coalesce(solranex_GetMerchantNegativeBalance.bankid, 0) = 0 OR m.BankId = solranex_GetMerchantNegativeBalance.bankid)
    ORDER BY b.shadowBalance, b.MerchantRefId
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

-- A merchant's batches on its terminals (TerminalMerchantBatchDBHelper search and fetch by id).
CREATE OR REPLACE FUNCTION solranex_TerminalMerchantBatchSelectById(id bigint DEFAULT NULL)
RETURNS SETOF TerminalMerchantBatch AS $$
    SELECT * FROM TerminalMerchantBatch b WHERE b.Id = solranex_TerminalMerchantBatchSelectById.id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TerminalMerchantBatchSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, bankid bigint DEFAULT NULL, merchantrefid int DEFAULT NULL,
    nodeid int DEFAULT NULL, batchid numeric DEFAULT NULL)
RETURNS TABLE (Id bigint, MerchantId varchar, TerminalId varchar, BatchId int, Status int, OpenDate timestamp,
    CloseDate timestamp, TotalCount int) AS $$
    SELECT b.Id, m.MerchantId::varchar, t.TerminalId::varchar, b.BatchId::int, b.Status, b.OpenDate, b.CloseDate,
           (count(*) OVER ())::int
    FROM TerminalMerchantBatch b
    JOIN Merchant m ON m.MerchantRefId = b.MerchantRefId
    JOIN Terminal t ON t.NodeId = b.NodeId
    WHERE b.MerchantRefId = solranex_TerminalMerchantBatchSearch.merchantrefid
      AND (coalesce(solranex_TerminalMerchantBatchSearch.bankid, 0) = 0 OR m.BankId = solranex_TerminalMerchantBatchSearch.bankid)
      AND (coalesce(solranex_TerminalMerchantBatchSearch.nodeid, 0) = 0 OR b.NodeId = solranex_TerminalMerchantBatchSearch.nodeid)
      AND (coalesce(solranex_TerminalMerchantBatchSearch.batchid, 0) = 0 OR b.BatchId = solranex_TerminalMerchantBatchSearch.batchid)
    ORDER BY CASE WHEN lower(sortdir) = 'asc' THEN b.Id ELSE -b.Id END
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

-- mVisa accounts (mVisaAccountDBHelper): the last account of a bank's merchant range (0), the last aggregator range of
-- a bank, the last account of a range, a merchant's account.
CREATE OR REPLACE FUNCTION solranex_mVisaAccountSelect(id bigint DEFAULT NULL)
RETURNS SETOF mVisaAccount AS $$
    SELECT * FROM mVisaAccount a WHERE a.Id = solranex_mVisaAccountSelect.id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_LastmVisaAccountByBank(bankid bigint DEFAULT NULL)
RETURNS SETOF mVisaAccount AS $$
    SELECT * FROM mVisaAccount a WHERE a.BankId = solranex_LastmVisaAccountByBank.bankid AND a.mVisaRange = 0
    ORDER BY a.mVisaSequence DESC LIMIT 1
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_LastmVisaAccountAggregatorByBank(bankid bigint DEFAULT NULL)
RETURNS SETOF mVisaAccount AS $$
    SELECT * FROM mVisaAccount a WHERE a.BankId = solranex_LastmVisaAccountAggregatorByBank.bankid AND a.mVisaRange > 0
    ORDER BY a.mVisaRange DESC, a.mVisaSequence DESC LIMIT 1
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_LastmVisaAccountAggregatorByBankAndmVisaRange(bankid bigint DEFAULT NULL,
    mvisarange int DEFAULT NULL)
RETURNS SETOF mVisaAccount AS $$
    SELECT * FROM mVisaAccount a WHERE a.BankId = solranex_LastmVisaAccountAggregatorByBankAndmVisaRange.bankid
      AND a.mVisaRange = solranex_LastmVisaAccountAggregatorByBankAndmVisaRange.mvisarange
    ORDER BY a.mVisaSequence DESC LIMIT 1
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_mVisaAccountByMerchantRefId(merchantrefid int DEFAULT NULL)
RETURNS SETOF mVisaAccount AS $$
    SELECT a.* FROM mVisaAccount a JOIN Merchant m ON m.mVisaAccountId = a.Id
    WHERE m.MerchantRefId = solranex_mVisaAccountByMerchantRefId.merchantrefid
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_mVisaAccountInsert(accountid varchar DEFAULT NULL, merchantaccountid varchar DEFAULT NULL,
    ismerchant boolean DEFAULT true, mvisarange int DEFAULT 0, mvisasequence int DEFAULT 0, bankid bigint DEFAULT NULL,
    merchantrefid int DEFAULT NULL, terminalnodeid int DEFAULT NULL, istemp boolean DEFAULT false)
RETURNS bigint AS $$
    INSERT INTO mVisaAccount (AccountId, MerchantAccountId, IsMerchant, mVisaRange, mVisaSequence, BankId, MerchantRefId,
        TerminalNodeId, IsTemp)
    VALUES (accountid, merchantaccountid, coalesce(ismerchant, true), coalesce(mvisarange, 0), coalesce(mvisasequence, 0), bankid,
        merchantrefid, terminalnodeid, coalesce(istemp, false))
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_mVisaAccountUpdate(id bigint DEFAULT NULL, accountid varchar DEFAULT NULL,
    merchantaccountid varchar DEFAULT NULL, ismerchant boolean DEFAULT true, mvisarange int DEFAULT 0, mvisasequence int DEFAULT 0,
    bankid bigint DEFAULT NULL, merchantrefid int DEFAULT NULL, terminalnodeid int DEFAULT NULL, istemp boolean DEFAULT false)
RETURNS SETOF bigint AS $$
    UPDATE mVisaAccount a
    SET AccountId = solranex_mVisaAccountUpdate.accountid, MerchantAccountId = solranex_mVisaAccountUpdate.merchantaccountid,
        IsMerchant = coalesce(solranex_mVisaAccountUpdate.ismerchant, true), mVisaRange = coalesce(solranex_mVisaAccountUpdate.mvisarange, 0),
        mVisaSequence = coalesce(solranex_mVisaAccountUpdate.mvisasequence, 0), BankId = solranex_mVisaAccountUpdate.bankid,
        MerchantRefId = solranex_mVisaAccountUpdate.merchantrefid, TerminalNodeId = solranex_mVisaAccountUpdate.terminalnodeid,
        IsTemp = coalesce(solranex_mVisaAccountUpdate.istemp, false)
    WHERE a.Id = solranex_mVisaAccountUpdate.id
    RETURNING a.Id
$$ LANGUAGE sql;

-- issue 18: the bank's commission merchant: its merchant whose MoMo wallet takes the commissions.
CREATE OR REPLACE FUNCTION solranex_MerchantSelectBankCommissionMerchant(bankid bigint DEFAULT NULL)
RETURNS SETOF Merchant AS $$
    SELECT m.* FROM Merchant m JOIN MomoPayAccount a ON a.Id = m.MomoPayAccountId
    WHERE m.BankId = solranex_MerchantSelectBankCommissionMerchant.bankid AND a.IsCommission AND NOT m.IsDeleted
    ORDER BY m.MerchantRefId LIMIT 1
$$ LANGUAGE sql;

-- issue 24 (h24b): a merchant's CyberSource accounts with their bank's hosts (CyberSourceAccountVM), its EPG account
CREATE OR REPLACE FUNCTION solranex_CyberSourceAccountSelectByMerchantRefId(merchantrefid bigint DEFAULT NULL, bankid bigint DEFAULT NULL)
RETURNS TABLE (Id bigint, MerchantId varchar, KeyId varchar, SecretKey varchar, APIKey varchar, APIKeyIdentifier varchar,
    OrgUnitId varchar, FingerPrintOrgId varchar, SamsungPayServiceId varchar, Is3ds2 boolean, IsIgnoreDM boolean,
    IsCallDMwithTxn boolean, MerchantRefId bigint, IsDeleted boolean, BankHostId bigint, BankId bigint, HostRefId bigint,
    HostName varchar) AS $$
    SELECT a.Id, a.MerchantId, a.KeyId, a.SecretKey, a.APIKey, a.APIKeyIdentifier, a.OrgUnitId, a.FingerPrintOrgId,
        a.SamsungPayServiceId, a.Is3ds2, a.IsIgnoreDM, a.IsCallDMwithTxn, a.MerchantRefId, a.IsDeleted, a.BankHostId,
        bh.BankId, bh.HostRefId::bigint, h.HostName
    FROM CyberSourceAccount a JOIN BankHost bh ON bh.Id = a.BankHostId LEFT JOIN Host h ON h.HostRefId = bh.HostRefId
    WHERE a.MerchantRefId = $1 AND NOT a.IsDeleted AND (coalesce($2, 0) = 0 OR bh.BankId = $2)
    ORDER BY a.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_EPGAccountSelect(id bigint DEFAULT NULL)
RETURNS SETOF EPGAccount AS $$
    SELECT * FROM EPGAccount a WHERE a.Id = $1
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ApplePayAccountSelect(id bigint DEFAULT NULL)
RETURNS SETOF ApplePayAccount AS $$
    SELECT * FROM ApplePayAccount a WHERE a.Id = $1
$$ LANGUAGE sql;

-- the tokenization account of a merchant, the cards saved as its customers' tokens (TransactionsTokenDBHelper)
CREATE OR REPLACE FUNCTION solranex_TokenizationAccountSelect(id bigint DEFAULT NULL)
RETURNS SETOF TokenizationAccount AS $$
    SELECT * FROM TokenizationAccount a WHERE a.Id = $1
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TransactionsTokenInsert(originaltrxnid bigint DEFAULT NULL, token text DEFAULT NULL,
    createdate timestamp DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO TransactionsToken (OriginalTrxnId, Token, CreateDate) VALUES ($1, $2, coalesce($3, now()))
    ON CONFLICT (OriginalTrxnId) DO UPDATE SET Token = excluded.Token
    RETURNING OriginalTrxnId
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TransactionsTokenSelect(originaltxnid bigint DEFAULT NULL)
RETURNS SETOF TransactionsToken AS $$
    SELECT * FROM TransactionsToken t WHERE t.OriginalTrxnId = $1
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TransactionsTokenSelectAll()
RETURNS SETOF TransactionsToken AS $$
    SELECT * FROM TransactionsToken t ORDER BY t.OriginalTrxnId
$$ LANGUAGE sql;

-- A merchant's aggregator, MasterPass (MasterVisaAccountDBHelper), loyalty points (touch points) and CYDAREL accounts,
-- saved by SaveMerchant when the request carries them (their ids go into the merchant's row).
CREATE OR REPLACE FUNCTION solranex_AggregatorAccountInsert(contractrefnum varchar DEFAULT NULL, contractdate timestamp DEFAULT NULL,
    currency varchar DEFAULT NULL, merchantservicefee numeric DEFAULT 0, transactionfeepos numeric DEFAULT 0,
    transactionfeeecommerce numeric DEFAULT 0, aggregatortypeid int DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO AggregatorAccount (ContractRefNum, ContractDate, Currency, MerchantServiceFee, TransactionFeePOS,
        TransactionFeeECommerce, AggregatorTypeId)
    VALUES (contractrefnum, contractdate, currency, coalesce(merchantservicefee, 0), coalesce(transactionfeepos, 0),
        coalesce(transactionfeeecommerce, 0), aggregatortypeid)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_AggregatorAccountUpdate(id bigint DEFAULT NULL, contractrefnum varchar DEFAULT NULL,
    contractdate timestamp DEFAULT NULL, currency varchar DEFAULT NULL, merchantservicefee numeric DEFAULT 0,
    transactionfeepos numeric DEFAULT 0, transactionfeeecommerce numeric DEFAULT 0, aggregatortypeid int DEFAULT NULL)
RETURNS SETOF bigint AS $$
    UPDATE AggregatorAccount a SET ContractRefNum = $2, ContractDate = $3, Currency = $4,
        MerchantServiceFee = coalesce($5, 0), TransactionFeePOS = coalesce($6, 0),
        TransactionFeeECommerce = coalesce($7, 0), AggregatorTypeId = $8
    WHERE a.Id = $1
    RETURNING a.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MasterVisaAccountInsert(accountid varchar DEFAULT NULL, merchantaccountid varchar DEFAULT NULL,
    ismerchant boolean DEFAULT false)
RETURNS bigint AS $$
    INSERT INTO MasterVisaAccount (AccountId, MerchantAccountId, IsMerchant)
    VALUES (accountid, merchantaccountid, coalesce(ismerchant, false))
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MasterVisaAccountUpdate(id bigint DEFAULT NULL, accountid varchar DEFAULT NULL,
    merchantaccountid varchar DEFAULT NULL, ismerchant boolean DEFAULT false)
RETURNS SETOF bigint AS $$
    UPDATE MasterVisaAccount a SET AccountId = $2, MerchantAccountId = $3, IsMerchant = coalesce($4, false)
    WHERE a.Id = $1
    RETURNING a.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TouchPointAccountInsert(submerchantid varchar DEFAULT NULL, submerchantname varchar DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO TouchPointAccount (SubMerchantId, SubMerchantName) VALUES (submerchantid, submerchantname) RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TouchPointAccountUpdate(id bigint DEFAULT NULL, submerchantid varchar DEFAULT NULL,
    submerchantname varchar DEFAULT NULL)
RETURNS SETOF bigint AS $$
    UPDATE TouchPointAccount a SET SubMerchantId = $2, SubMerchantName = $3
    WHERE a.Id = $1
    RETURNING a.Id
$$ LANGUAGE sql;

-- The CYDAREL adapter reads the merchant's account by the id in its row.
CREATE OR REPLACE FUNCTION solranex_CYDARELAccountDataSelectById(id bigint DEFAULT NULL)
RETURNS SETOF CYDARELAccountData AS $$
    SELECT * FROM CYDARELAccountData a WHERE a.Id = solranex_CYDARELAccountDataSelectById.id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_CYDARELAccountDataInsert(cydarelmerchantid varchar DEFAULT NULL, secretkey varchar DEFAULT NULL,
    securekeyforcydarel varchar DEFAULT NULL, webterminalid varchar DEFAULT NULL, digitalqrterminalid varchar DEFAULT NULL,
    ismvisaenabled boolean DEFAULT false, ismeezadigitalenabled boolean DEFAULT false, isdigitalqr boolean DEFAULT false,
    isdeleted boolean DEFAULT false, creationdate timestamp DEFAULT NULL, merchantidtahweel varchar DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO CYDARELAccountData (CYDARELMerchantId, SecretKey, SecureKeyForCYDAREL, WebTerminalId, DigitalQRTerminalId,
        IsmVisaEnabled, IsMeezaDigitalEnabled, IsDigitalQR, IsDeleted, CreationDate, MerchantIdTahweel)
    VALUES (cydarelmerchantid, secretkey, securekeyforcydarel, webterminalid, digitalqrterminalid, coalesce(ismvisaenabled, false),
        coalesce(ismeezadigitalenabled, false), coalesce(isdigitalqr, false), coalesce(isdeleted, false),
        coalesce(creationdate, now()), merchantidtahweel)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_CYDARELAccountDataUpdate(id bigint DEFAULT NULL, cydarelmerchantid varchar DEFAULT NULL,
    secretkey varchar DEFAULT NULL, securekeyforcydarel varchar DEFAULT NULL, webterminalid varchar DEFAULT NULL,
    digitalqrterminalid varchar DEFAULT NULL, ismvisaenabled boolean DEFAULT false, ismeezadigitalenabled boolean DEFAULT false,
    isdigitalqr boolean DEFAULT false, isdeleted boolean DEFAULT false, merchantidtahweel varchar DEFAULT NULL)
RETURNS SETOF bigint AS $$
    UPDATE CYDARELAccountData a SET CYDARELMerchantId = $2, SecretKey = $3,
        SecureKeyForCYDAREL = $4, WebTerminalId = $5, DigitalQRTerminalId = $6,
        IsmVisaEnabled = coalesce($7, false), IsMeezaDigitalEnabled = coalesce($8, false),
        IsDigitalQR = coalesce($9, false), IsDeleted = coalesce($10, false), MerchantIdTahweel = $11
    WHERE a.Id = $1
    RETURNING a.Id
$$ LANGUAGE sql;
