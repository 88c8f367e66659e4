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

-- The merchant's MPGS accounts that are not deleted, on the hosts of the bank (any bank when bankid is 0 or NULL).
CREATE OR REPLACE FUNCTION solranex_MPGSAccountSelectByMerchantRefId(merchantrefid bigint DEFAULT NULL, bankid bigint DEFAULT NULL)
RETURNS SETOF MPGSAccount AS $$
    SELECT a.* FROM MPGSAccount a LEFT JOIN BankHost h ON h.Id = a.BankHostId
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
    tokenizationaccountid bigint DEFAULT NULL, iscydarel boolean DEFAULT NULL, cydarelaccountid bigint DEFAULT NULL,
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
    IsSingleMessageForMeeza, IsDRAVOLIN, IsTouchPoint, TouchPointAccountId, TokenizationAccountId, IsCYDAREL,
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
    coalesce(istouchpoint, false), touchpointaccountid, tokenizationaccountid, coalesce(iscydarel, false),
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
    tokenizationaccountid bigint DEFAULT NULL, iscydarel boolean DEFAULT NULL, cydarelaccountid bigint DEFAULT NULL,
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

-- issue 18: the bank's commission merchant: its merchant whose MoMo wallet takes the commissions.
CREATE OR REPLACE FUNCTION solranex_MerchantSelectBankCommissionMerchant(bankid bigint DEFAULT NULL)
RETURNS SETOF Merchant AS $$
    SELECT m.* FROM Merchant m JOIN MomoPayAccount a ON a.Id = m.MomoPayAccountId
    WHERE m.BankId = solranex_MerchantSelectBankCommissionMerchant.bankid AND a.IsCommission AND NOT m.IsDeleted
    ORDER BY m.MerchantRefId LIMIT 1
$$ LANGUAGE sql;
