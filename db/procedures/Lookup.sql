-- The lists of LookupDBHelper.GetLookup (Lookup/Fetch): DisplayName and Value of the entity named by queryidentifier
-- (Framework.Definitions.LookupEntities): Currency = 24 (the currencies, by their code), MvisaBin = 45 (the bank owning
-- an mVisa BIN, by its id); issue 14: AggregatorMerchantSpecific = 4 (a bank's aggregators), Banks = 8 and
-- BankDisplayName = 13 (the banks), CategoryCodeList = 21 and MerchantCategoryCode = 36 (the category codes),
-- Merchants = 33 (the merchants, of the bank when given), BankMDRExpTemplate = 16 and PmltmtList = 46 (a bank's MDR
-- templates, of the terminal type when given),
-- TerminalsSearchByMerchantId = 62 (a merchant's terminals, by node id).

DROP FUNCTION IF EXISTS solranex_GetLookUp;
CREATE OR REPLACE FUNCTION solranex_GetLookUp(queryidentifier int DEFAULT NULL, bankid bigint DEFAULT NULL,
    mvisabin varchar DEFAULT NULL, merchantrefid int DEFAULT NULL, terminaltypeid int DEFAULT NULL)
RETURNS TABLE (DisplayName varchar, Value varchar) LANGUAGE sql STABLE AS $$
    (SELECT c.Code, c.Code FROM Currency c WHERE solranex_GetLookUp.queryidentifier = 24 ORDER BY c.Code)
    UNION ALL
    (SELECT b.Name, b.Id::varchar FROM BankConfiguration bc JOIN Bank b ON b.Id = bc.BankId
      WHERE solranex_GetLookUp.queryidentifier = 45 AND bc.mVisaBin = solranex_GetLookUp.mvisabin ORDER BY b.Id)
    UNION ALL
    (SELECT b.Name, b.Id::varchar FROM Bank b WHERE solranex_GetLookUp.queryidentifier IN (8, 13) ORDER BY b.Name)
    UNION ALL
    (SELECT (c.Id || ' - ' || c.CatName)::varchar, c.Id::varchar FROM MerchantCategoryCode c
      WHERE solranex_GetLookUp.queryidentifier IN (21, 36) ORDER BY c.Id)
    UNION ALL
    (SELECT (m.MerchantId || ' - ' || m.MerchantName)::varchar, m.MerchantRefId::varchar FROM Merchant m
      WHERE (solranex_GetLookUp.queryidentifier = 33 OR (solranex_GetLookUp.queryidentifier = 4 AND m.IsAggregator))
        AND NOT m.IsDeleted AND (coalesce(solranex_GetLookUp.bankid, 0) = 0 OR m.BankId = solranex_GetLookUp.bankid)
      ORDER BY m.MerchantName)
    UNION ALL
    (SELECT t.TemplateName, t.Id::varchar FROM BankMDRTemplate t
      WHERE solranex_GetLookUp.queryidentifier IN (16, 46) AND NOT t.IsDeleted AND t.BankId = solranex_GetLookUp.bankid
        AND (coalesce(solranex_GetLookUp.terminaltypeid, 0) = 0 OR t.TerminalTypeId = solranex_GetLookUp.terminaltypeid)
      ORDER BY t.TemplateName)
    UNION ALL
    (SELECT t.TerminalId::varchar, t.NodeId::varchar FROM TerminalMerchant tm JOIN Terminal t ON t.NodeId = tm.NodeId
      WHERE solranex_GetLookUp.queryidentifier = 62 AND tm.MerchantRefId = solranex_GetLookUp.merchantrefid ORDER BY t.TerminalId)
$$;
