-- The lists of LookupDBHelper.GetLookup (Lookup/Fetch): DisplayName and Value of the entity named by queryidentifier
-- (Framework.Definitions.LookupEntities): Currency = 24 (the currencies, by their code), MvisaBin = 45 (the bank owning
-- an mVisa BIN, by its id), Acquirer = 1 (the host message formats), Bank = 8 (the banks), Host = 29 (the hosts
-- of a bank, or all for bank 0, by HostRefId), Merchant = 33 (a bank's merchants by MerchantRefId), MerchantCategory =
-- 35 (the merchant category codes) and TerminalType = 64 (the terminal types).

CREATE OR REPLACE FUNCTION solranex_GetLookUp(queryidentifier int DEFAULT NULL, bankid bigint DEFAULT NULL,
    mvisabin varchar DEFAULT NULL)
RETURNS TABLE (DisplayName varchar, Value varchar) LANGUAGE sql STABLE AS $$
    (SELECT c.Code, c.Code FROM Currency c WHERE solranex_GetLookUp.queryidentifier = 24 ORDER BY c.Code)
    UNION ALL
    (SELECT b.Name, b.Id::varchar FROM BankConfiguration bc JOIN Bank b ON b.Id = bc.BankId
      WHERE solranex_GetLookUp.queryidentifier = 45 AND bc.mVisaBin = solranex_GetLookUp.mvisabin ORDER BY b.Id)
    UNION ALL
    (SELECT f.Name, f.Id::varchar FROM CommunicationMessageFormat f WHERE solranex_GetLookUp.queryidentifier = 1 ORDER BY f.Name)
    UNION ALL
    (SELECT b.Name, b.Id::varchar FROM Bank b WHERE solranex_GetLookUp.queryidentifier = 8 ORDER BY b.Name)
    UNION ALL
    (SELECT h.HostName, h.HostRefId::varchar FROM Host h
      WHERE solranex_GetLookUp.queryidentifier = 29 AND (coalesce(solranex_GetLookUp.bankid, 0) = 0 OR h.BankId = solranex_GetLookUp.bankid
            OR EXISTS (SELECT 1 FROM BankHost bh WHERE bh.HostRefId = h.HostRefId AND bh.BankId = solranex_GetLookUp.bankid))
      ORDER BY h.HostName)
    UNION ALL
    (SELECT m.MerchantName, m.MerchantRefId::varchar FROM Merchant m
      WHERE solranex_GetLookUp.queryidentifier = 33 AND (coalesce(solranex_GetLookUp.bankid, 0) = 0 OR m.BankId = solranex_GetLookUp.bankid)
      ORDER BY m.MerchantName)
    UNION ALL
    (SELECT c.CatName, c.Id::varchar FROM MerchantCategoryCode c WHERE solranex_GetLookUp.queryidentifier = 35 ORDER BY c.CatName)
    UNION ALL
    (SELECT t.TypeName, t.Id::varchar FROM TerminalType t WHERE solranex_GetLookUp.queryidentifier = 64 ORDER BY t.Id)
$$;

-- The lists of LookupDBHelper.GetLookupWithSearch (Lookup/FetchWithSearch) that match searchtxt, by queryidentifier
-- (Framework.Definitions.LookupEntitiesWithSearch): the banks (BankOnly = 11); a bank's merchants (bank 0: all; a
-- merchant: itself and its sub-merchants) by name (BankMerchants = 9, Merchant = 14, Merchants_MerchantName = 20),
-- merchant id (19), acquirer's merchant id (18) or MerchantRefId (21), each by MerchantRefId; the terminals of a bank
-- (TerminalsByBank = 28) or of a merchant (TerminalsByMerchant = 29) by terminal id, each by NodeId.
CREATE OR REPLACE FUNCTION solranex_GetLookUpWithSearch(queryidentifier int DEFAULT NULL, bankid bigint DEFAULT NULL,
    merchantrefid int DEFAULT NULL, searchtxt varchar DEFAULT NULL)
RETURNS TABLE (DisplayName varchar, Value varchar) LANGUAGE sql STABLE AS $$
    (SELECT b.Name, b.Id::varchar FROM Bank b
      WHERE solranex_GetLookUpWithSearch.queryidentifier = 11 AND b.Name ILIKE '%' || coalesce(solranex_GetLookUpWithSearch.searchtxt, '') || '%'
      ORDER BY b.Name)
    UNION ALL
    (SELECT x.Name, x.MerchantRefId::varchar
     FROM (SELECT m.MerchantRefId, (CASE solranex_GetLookUpWithSearch.queryidentifier WHEN 18 THEN m.AcquirerId
               WHEN 19 THEN m.MerchantId::varchar WHEN 21 THEN m.MerchantRefId::varchar ELSE m.MerchantName END)::varchar AS Name
           FROM Merchant m
           WHERE solranex_GetLookUpWithSearch.queryidentifier IN (9, 14, 18, 19, 20, 21)
             AND (coalesce(solranex_GetLookUpWithSearch.bankid, 0) = 0 OR m.BankId = solranex_GetLookUpWithSearch.bankid)
             AND (coalesce(solranex_GetLookUpWithSearch.merchantrefid, 0) = 0 OR solranex_GetLookUpWithSearch.merchantrefid
                  IN (m.MerchantRefId, m.MerchantParentId, m.AggregatorId))) x
     WHERE x.Name ILIKE '%' || coalesce(solranex_GetLookUpWithSearch.searchtxt, '') || '%'
     ORDER BY x.Name)
    UNION ALL
    (SELECT t.TerminalId::varchar, t.NodeId::varchar FROM Terminal t
      WHERE NOT t.IsDeleted AND t.TerminalId::varchar LIKE '%' || coalesce(solranex_GetLookUpWithSearch.searchtxt, '') || '%'
        AND ((solranex_GetLookUpWithSearch.queryidentifier = 28
              AND (coalesce(solranex_GetLookUpWithSearch.bankid, 0) = 0 OR t.BankId = solranex_GetLookUpWithSearch.bankid))
          OR (solranex_GetLookUpWithSearch.queryidentifier = 29 AND EXISTS (SELECT 1 FROM TerminalMerchant tm
                WHERE tm.NodeId = t.NodeId AND tm.MerchantRefId = solranex_GetLookUpWithSearch.merchantrefid)))
      ORDER BY t.TerminalId)
$$;
