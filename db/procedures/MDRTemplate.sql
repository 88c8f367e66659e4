-- Procedures of BankMDRTemplateDBHelper, MDRTemplateDBHelper and BankMDRExceptionalDBHelper: a bank's MDR templates,
-- their rule a channel and the rules' exceptional MDRs. bankid 0 (a user of no bank) means any bank.

CREATE OR REPLACE FUNCTION solranex_BankMDRTemplateSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    sortcol varchar DEFAULT NULL, sortdir varchar DEFAULT NULL, bankid bigint DEFAULT NULL, templatename varchar DEFAULT NULL)
RETURNS TABLE (Id bigint, BankId bigint, TemplateName varchar, IsDeleted boolean, CreateDate timestamp,
    UpdateDate timestamp, TerminalTypeId int, BankName varchar, TotalCount int) AS $$
    SELECT t.Id, t.BankId, t.TemplateName, t.IsDeleted, t.CreateDate, t.UpdateDate, t.TerminalTypeId, b.Name,
        (count(*) OVER ())::int
    FROM BankMDRTemplate t LEFT JOIN Bank b ON b.Id = t.BankId
    WHERE NOT t.IsDeleted
      AND (coalesce(solranex_BankMDRTemplateSearch.bankid, 0) = 0 OR t.BankId = solranex_BankMDRTemplateSearch.bankid)
      AND (nullif(solranex_BankMDRTemplateSearch.templatename, '') IS NULL
           OR t.TemplateName ILIKE '%' || solranex_BankMDRTemplateSearch.templatename || '%')
    ORDER BY
        CASE WHEN lower(sortdir) = 'desc' THEN NULL ELSE
            CASE lower(sortcol) WHEN 'templatename' THEN t.TemplateName WHEN 'bankname' THEN b.Name END END ASC,
        CASE WHEN lower(sortdir) = 'desc' THEN
            CASE lower(sortcol) WHEN 'templatename' THEN t.TemplateName WHEN 'bankname' THEN b.Name END END DESC,
        CASE WHEN lower(sortdir) = 'desc' THEN -t.Id ELSE t.Id END
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BankMDRTemplateSelectById(id bigint DEFAULT NULL, bankid bigint DEFAULT NULL)
RETURNS SETOF BankMDRTemplate AS $$
    SELECT * FROM BankMDRTemplate t
    WHERE t.Id = solranex_BankMDRTemplateSelectById.id
      AND (coalesce(solranex_BankMDRTemplateSelectById.bankid, 0) = 0 OR t.BankId = solranex_BankMDRTemplateSelectById.bankid)
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BankMDRTemplateInsert(bankid bigint DEFAULT NULL, templatename varchar DEFAULT NULL,
    isdeleted boolean DEFAULT false, createdate timestamp DEFAULT NULL, updatedate timestamp DEFAULT NULL,
    terminaltypeid int DEFAULT 0)
RETURNS bigint AS $$
    INSERT INTO BankMDRTemplate (BankId, TemplateName, IsDeleted, CreateDate, UpdateDate, TerminalTypeId)
    VALUES (bankid, templatename, coalesce(isdeleted, false), coalesce(createdate, now()), updatedate, coalesce(terminaltypeid, 0))
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BankMDRTemplateUpdate(id bigint DEFAULT NULL, templatename varchar DEFAULT NULL,
    isdeleted boolean DEFAULT false, updatedate timestamp DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE BankMDRTemplate t
    SET TemplateName = solranex_BankMDRTemplateUpdate.templatename, IsDeleted = coalesce(solranex_BankMDRTemplateUpdate.isdeleted, false),
        UpdateDate = coalesce(solranex_BankMDRTemplateUpdate.updatedate, now())
    WHERE t.Id = solranex_BankMDRTemplateUpdate.id
    RETURNING t.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION Solranex_MDRTemplateSelectByBankMDRTemplateId(bankmdrtemplateid bigint DEFAULT NULL,
    bankid bigint DEFAULT NULL)
RETURNS SETOF MDRTemplate AS $$
    SELECT m.* FROM MDRTemplate m JOIN BankMDRTemplate t ON t.Id = m.BankMDRTemplateId
    WHERE m.BankMDRTemplateId = Solranex_MDRTemplateSelectByBankMDRTemplateId.bankmdrtemplateid
      AND (coalesce(Solranex_MDRTemplateSelectByBankMDRTemplateId.bankid, 0) = 0
           OR t.BankId = Solranex_MDRTemplateSelectByBankMDRTemplateId.bankid)
    ORDER BY m.ChanelId
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION Solranex_MDRTemplateInsert(bankmdrtemplateid bigint DEFAULT NULL, chanelid int DEFAULT NULL,
    isbinrule boolean DEFAULT false, isseasonalrule boolean DEFAULT false, isamountrule boolean DEFAULT false,
    ismidrule boolean DEFAULT false, ismccrule boolean DEFAULT false, ruleorder varchar DEFAULT NULL,
    isinstallment boolean DEFAULT false)
RETURNS bigint AS $$
    INSERT INTO MDRTemplate (BankMDRTemplateId, ChanelId, IsBinRule, IsSeasonalRule, IsAmountRule, IsMIDRule, IsMCCRule,
        RuleOrder, IsInstallment)
    VALUES (bankmdrtemplateid, chanelid, coalesce(isbinrule, false), coalesce(isseasonalrule, false),
        coalesce(isamountrule, false), coalesce(ismidrule, false), coalesce(ismccrule, false), ruleorder,
        coalesce(isinstallment, false))
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION Solranex_MDRTemplateUpdate(id bigint DEFAULT NULL, bankmdrtemplateid bigint DEFAULT NULL,
    chanelid int DEFAULT NULL, isbinrule boolean DEFAULT false, isseasonalrule boolean DEFAULT false,
    isamountrule boolean DEFAULT false, ismidrule boolean DEFAULT false, ismccrule boolean DEFAULT false,
    ruleorder varchar DEFAULT NULL, isinstallment boolean DEFAULT false)
RETURNS bigint AS $$
    UPDATE MDRTemplate m
    SET BankMDRTemplateId = Solranex_MDRTemplateUpdate.bankmdrtemplateid, ChanelId = Solranex_MDRTemplateUpdate.chanelid,
        IsBinRule = coalesce(Solranex_MDRTemplateUpdate.isbinrule, false),
        IsSeasonalRule = coalesce(Solranex_MDRTemplateUpdate.isseasonalrule, false),
        IsAmountRule = coalesce(Solranex_MDRTemplateUpdate.isamountrule, false),
        IsMIDRule = coalesce(Solranex_MDRTemplateUpdate.ismidrule, false),
        IsMCCRule = coalesce(Solranex_MDRTemplateUpdate.ismccrule, false), RuleOrder = Solranex_MDRTemplateUpdate.ruleorder,
        IsInstallment = coalesce(Solranex_MDRTemplateUpdate.isinstallment, false)
    WHERE m.Id = Solranex_MDRTemplateUpdate.id
    RETURNING m.Id
$$ LANGUAGE sql;

-- The template's exceptional MDRs that are not deleted, with the channel of their rule (BankMDRExceptionalVM).
CREATE OR REPLACE FUNCTION Solranex_BankMDRExceptionalSelectByBankMDRTemplateId(bankmdrtemplateid bigint DEFAULT NULL,
    bankid bigint DEFAULT NULL)
RETURNS TABLE (Id bigint, MDRTemplateId bigint, BinFrom int, BinTo int, DateFrom timestamp, DateTo timestamp,
    AmountFrom numeric, AmountTo numeric, MerchantId text, MerchantCatCodeId text, MDRValue numeric, MaxMDRLimits numeric,
    MinMDRLimits numeric, IsDeleted boolean, CreateDate timestamp, MDRFlat numeric, TahweelScheme varchar,
    InstallmentMonths int, ChanelId int) AS $$
    SELECT e.Id, e.MDRTemplateId, e.BinFrom, e.BinTo, e.DateFrom, e.DateTo, e.AmountFrom, e.AmountTo, e.MerchantId,
        e.MerchantCatCodeId, e.MDRValue, e.MaxMDRLimits, e.MinMDRLimits, e.IsDeleted, e.CreateDate, e.MDRFlat,
        e.TahweelScheme, e.InstallmentMonths, m.ChanelId
    FROM BankMDRExceptional e JOIN MDRTemplate m ON m.Id = e.MDRTemplateId JOIN BankMDRTemplate t ON t.Id = m.BankMDRTemplateId
    WHERE m.BankMDRTemplateId = Solranex_BankMDRExceptionalSelectByBankMDRTemplateId.bankmdrtemplateid AND NOT e.IsDeleted
      AND (coalesce(Solranex_BankMDRExceptionalSelectByBankMDRTemplateId.bankid, 0) = 0
           OR t.BankId = Solranex_BankMDRExceptionalSelectByBankMDRTemplateId.bankid)
    ORDER BY e.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BankMDRExceptionalInsert(mdrtemplateid bigint DEFAULT NULL, amountfrom numeric DEFAULT NULL,
    amountto numeric DEFAULT NULL, binfrom int DEFAULT NULL, binto int DEFAULT NULL, datefrom timestamp DEFAULT NULL,
    dateto timestamp DEFAULT NULL, isdeleted boolean DEFAULT false, maxmdrlimits numeric DEFAULT 0, mdrvalue numeric DEFAULT 0,
    merchantcatcodeid text DEFAULT NULL, merchantid text DEFAULT NULL, minmdrlimits numeric DEFAULT 0,
    createdate timestamp DEFAULT NULL, mdrflat numeric DEFAULT 0, tahweelscheme varchar DEFAULT NULL,
    installmentmonths int DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO BankMDRExceptional (MDRTemplateId, AmountFrom, AmountTo, BinFrom, BinTo, DateFrom, DateTo, IsDeleted,
        MaxMDRLimits, MDRValue, MerchantCatCodeId, MerchantId, MinMDRLimits, CreateDate, MDRFlat, TahweelScheme, InstallmentMonths)
    VALUES (mdrtemplateid, amountfrom, amountto, binfrom, binto, datefrom, dateto, coalesce(isdeleted, false),
        coalesce(maxmdrlimits, 0), coalesce(mdrvalue, 0), merchantcatcodeid, merchantid, coalesce(minmdrlimits, 0),
        coalesce(createdate, now()), coalesce(mdrflat, 0), tahweelscheme, installmentmonths)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BankMDRExceptionalUpdate(id bigint DEFAULT NULL, mdrtemplateid bigint DEFAULT NULL,
    amountfrom numeric DEFAULT NULL, amountto numeric DEFAULT NULL, binfrom int DEFAULT NULL, binto int DEFAULT NULL,
    datefrom timestamp DEFAULT NULL, dateto timestamp DEFAULT NULL, isdeleted boolean DEFAULT false,
    maxmdrlimits numeric DEFAULT 0, mdrvalue numeric DEFAULT 0, merchantcatcodeid text DEFAULT NULL,
    merchantid text DEFAULT NULL, minmdrlimits numeric DEFAULT 0, mdrflat numeric DEFAULT 0,
    tahweelscheme varchar DEFAULT NULL, installmentmonths int DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE BankMDRExceptional e
    SET MDRTemplateId = solranex_BankMDRExceptionalUpdate.mdrtemplateid, AmountFrom = solranex_BankMDRExceptionalUpdate.amountfrom,
        AmountTo = solranex_BankMDRExceptionalUpdate.amountto, BinFrom = solranex_BankMDRExceptionalUpdate.binfrom,
        BinTo = solranex_BankMDRExceptionalUpdate.binto, DateFrom = solranex_BankMDRExceptionalUpdate.datefrom,
        DateTo = solranex_BankMDRExceptionalUpdate.dateto, IsDeleted = coalesce(solranex_BankMDRExceptionalUpdate.isdeleted, false),
        MaxMDRLimits = coalesce(solranex_BankMDRExceptionalUpdate.maxmdrlimits, 0),
        MDRValue = coalesce(solranex_BankMDRExceptionalUpdate.mdrvalue, 0),
        MerchantCatCodeId = solranex_BankMDRExceptionalUpdate.merchantcatcodeid, MerchantId = solranex_BankMDRExceptionalUpdate.merchantid,
        MinMDRLimits = coalesce(solranex_BankMDRExceptionalUpdate.minmdrlimits, 0),
        MDRFlat = coalesce(solranex_BankMDRExceptionalUpdate.mdrflat, 0), TahweelScheme = solranex_BankMDRExceptionalUpdate.tahweelscheme,
        InstallmentMonths = solranex_BankMDRExceptionalUpdate.installmentmonths
    WHERE e.Id = solranex_BankMDRExceptionalUpdate.id
    RETURNING e.Id
$$ LANGUAGE sql;

-- FetchBankMDRExceptional: one exceptional MDR by its id, or a template's of one rule (MDRExpRules: 1 BIN, 2 seasonal,
-- 3 amounts, 4 MCC, 5 MID, 6 installment), those that carry that rule's field.
CREATE OR REPLACE FUNCTION Solranex_BankMDRExceptionalSelect(id bigint DEFAULT NULL)
RETURNS SETOF BankMDRExceptional AS $$
    SELECT * FROM BankMDRExceptional e WHERE e.Id = $1
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION Solranex_BankMDRExceptionalSelectByRule(ruletypeid int DEFAULT NULL, mdrtemplateid bigint DEFAULT NULL)
RETURNS SETOF BankMDRExceptional AS $$
    SELECT * FROM BankMDRExceptional e
    WHERE e.MDRTemplateId = $2 AND NOT e.IsDeleted
      AND CASE $1 WHEN 1 THEN e.BinFrom IS NOT NULL WHEN 2 THEN e.DateFrom IS NOT NULL WHEN 3 THEN e.AmountFrom IS NOT NULL
          WHEN 4 THEN e.MerchantCatCodeId IS NOT NULL WHEN 5 THEN e.MerchantId IS NOT NULL
          WHEN 6 THEN e.InstallmentMonths IS NOT NULL ELSE true END
    ORDER BY e.Id
$$ LANGUAGE sql;
