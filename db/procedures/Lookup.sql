-- The lists of LookupDBHelper.GetLookup (Lookup/Fetch): DisplayName and Value of the entity named by queryidentifier
-- (Framework.Definitions.LookupEntities): Currency = 24 (the currencies, by their code), MvisaBin = 45 (the bank owning
-- an mVisa BIN, by its id); Bank = 8 (the banks); InvetoryItemStatus = 31 and TerminalInventoryStats = 59 (the
-- inventory items' statuses); LookupTerminalsForBank = 32 (the terminals of a bank, or of its merchant when given);
-- TerminalModel = 60 (the models of a terminal type); TerminalType = 64 (the terminal types).

DROP FUNCTION IF EXISTS solranex_GetLookUp(int, bigint, varchar);
DROP FUNCTION IF EXISTS solranex_GetLookUp(int, bigint, varchar, int);
CREATE OR REPLACE FUNCTION solranex_GetLookUp(queryidentifier int DEFAULT NULL, bankid bigint DEFAULT NULL,
    mvisabin varchar DEFAULT NULL, terminaltypeid int DEFAULT NULL, merchantrefid int DEFAULT NULL)
RETURNS TABLE (DisplayName varchar, Value varchar) LANGUAGE sql STABLE AS $$
    (SELECT c.Code, c.Code FROM Currency c WHERE solranex_GetLookUp.queryidentifier = 24 ORDER BY c.Code)
    UNION ALL
    (SELECT b.Name, b.Id::varchar FROM BankConfiguration bc JOIN Bank b ON b.Id = bc.BankId
      WHERE solranex_GetLookUp.queryidentifier = 45 AND bc.mVisaBin = solranex_GetLookUp.mvisabin ORDER BY b.Id)
    UNION ALL
    (SELECT b.Name, b.Id::varchar FROM Bank b WHERE solranex_GetLookUp.queryidentifier = 8 ORDER BY b.Name)
    UNION ALL
    (SELECT s.Name, s.Id::varchar FROM InventoryItemStatus s WHERE solranex_GetLookUp.queryidentifier IN (31, 59) ORDER BY s.Id)
    UNION ALL
    (SELECT (t.TerminalId || coalesce(' - ' || t.Name, ''))::varchar, t.NodeId::varchar FROM Terminal t
      WHERE solranex_GetLookUp.queryidentifier = 32 AND NOT t.IsDeleted AND t.BankId = solranex_GetLookUp.bankid
        AND (solranex_GetLookUp.merchantrefid IS NULL OR t.NodeId IN
             (SELECT tm.NodeId FROM TerminalMerchant tm WHERE tm.MerchantRefId = solranex_GetLookUp.merchantrefid))
      ORDER BY t.TerminalId)
    UNION ALL
    (SELECT t.TypeName, t.Id::varchar FROM TerminalType t WHERE solranex_GetLookUp.queryidentifier = 64 ORDER BY t.Id)
    UNION ALL
    (SELECT m.ModelName, m.Id::varchar FROM TerminalModel m
      WHERE solranex_GetLookUp.queryidentifier = 60 AND m.TerminalTypeId = solranex_GetLookUp.terminaltypeid ORDER BY m.ModelName)
$$;
