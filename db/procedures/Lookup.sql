-- The lists of LookupDBHelper.GetLookup (Lookup/Fetch): DisplayName and Value of the entity named by queryidentifier
-- (Framework.Definitions.LookupEntities): Currency = 24 (the currencies: their code, by their ISO number), MvisaBin = 45 (the bank owning
-- an mVisa BIN, by its id); issue 20: AGENT = 2 and Bank = 8 (the banks, by id; one bank when bankid is given),
-- BankMerchantUsers = 17 and BankMerchantUsersAll = 18 (the users of the bank, or all, by user id; All with the deleted),
-- Tahweelmerchants = 53 (merchants by ref id), TidStatusReport = 67 (merchants by merchant id), Terminal = 57 and
-- TerminalsByBank = 61 (terminals of the bank or merchant, by node id), Tahweeltids = 56 (terminals by terminal id),
-- UserRoles = 70 (the roles by name); issue 14: AggregatorMerchantSpecific = 4 (a bank's aggregators), BankDisplayName =
-- 13 (the banks), CategoryCodeList = 21 and MerchantCategoryCode = 36 (the category codes), BankMDRExpTemplate = 16
-- and PmltmtList = 46 (a bank's MDR templates, of the terminal type when given), TerminalsSearchByMerchantId = 62 (a
-- merchant's terminals, by node id); issue 16: InvetoryItemStatus = 31 and TerminalInventoryStats = 59 (the inventory
-- items' statuses), LookupTerminalsForBank = 32 (the terminals of a bank, or of its merchant when given), TerminalModel =
-- 60 (the models of a terminal type); issue 12: Acquirer = 1 (the host message formats), Host = 29 (the hosts of a bank,
-- or all for bank 0, by HostRefId), MerchantCategory = 35 (the merchant category codes); issue 19: 68 (the hosts'
-- response codes), 38 and 43 (the bank's merchants, or one, by MerchantRefId).
-- (issue 21) ApprovalUser = 7 and User = 69: the users of the bank (all for bank 0), by user id, as 17.

-- (issue 15) Inventory = 30 (the bank's inventory terminals of the type not yet deployed, by serial), Merchant = 33
-- (the bank's merchants), TerminalFileCategory = 58, TerminalTemplates = 63 (the bank's templates and those of no
-- bank), TerminalType = 64 and VersionType = 72 (the terminal types an application version is for).
-- (issue 25) ProblemType = 47 (the support tickets' problem types), SeverityType = 49, TerminalWithMerchantRefId = 66
-- (as Terminal), TahweelSchemeDetails = 55 (the bank's Tahweel schemes, by scheme id).
-- (issue 25, Vpos) MerchantsTerminals = 42: as 62 (the merchant's terminals, named by terminal id).
DROP FUNCTION IF EXISTS solranex_GetLookUp(int, bigint, varchar);
DROP FUNCTION IF EXISTS solranex_GetLookUp(int, bigint, varchar, int);
CREATE OR REPLACE FUNCTION solranex_GetLookUp(queryidentifier int DEFAULT NULL, bankid bigint DEFAULT NULL,
    mvisabin varchar DEFAULT NULL, terminaltypeid int DEFAULT NULL, merchantrefid int DEFAULT NULL)
RETURNS TABLE (DisplayName varchar, Value varchar) LANGUAGE sql STABLE AS $$
    (SELECT b.Name, b.Id::varchar FROM Bank b
      WHERE solranex_GetLookUp.queryidentifier IN (2, 8, 13) AND (coalesce(solranex_GetLookUp.bankid, 0) = 0 OR b.Id = solranex_GetLookUp.bankid)
      ORDER BY b.Name)
    UNION ALL
    (SELECT p.UserName, p.UserId::varchar FROM UserProfile p
      WHERE solranex_GetLookUp.queryidentifier IN (7, 17, 18, 69) AND (solranex_GetLookUp.queryidentifier = 18 OR NOT p.IsDeleted)
        AND (coalesce(solranex_GetLookUp.bankid, 0) = 0 OR p.BankId = solranex_GetLookUp.bankid) ORDER BY p.UserName)
    UNION ALL
    (SELECT m.MerchantName, (CASE WHEN solranex_GetLookUp.queryidentifier = 53 THEN m.MerchantRefId::varchar ELSE m.MerchantId::varchar END)::varchar
      FROM Merchant m WHERE solranex_GetLookUp.queryidentifier IN (53, 67)
        AND (coalesce(solranex_GetLookUp.bankid, 0) = 0 OR m.BankId = solranex_GetLookUp.bankid) ORDER BY m.MerchantName)
    UNION ALL
    (SELECT coalesce(t.Name, t.TerminalId::varchar)::varchar,
        (CASE WHEN solranex_GetLookUp.queryidentifier = 56 THEN t.TerminalId::varchar ELSE t.NodeId::varchar END)::varchar
      FROM Terminal t WHERE solranex_GetLookUp.queryidentifier IN (56, 57, 61, 66)
        AND (coalesce(solranex_GetLookUp.bankid, 0) = 0 OR t.BankId = solranex_GetLookUp.bankid)
        AND (solranex_GetLookUp.merchantrefid IS NULL OR t.NodeId IN
             (SELECT tm.NodeId FROM TerminalMerchant tm WHERE tm.MerchantRefId = solranex_GetLookUp.merchantrefid))
      ORDER BY t.TerminalId)
    UNION ALL
    (SELECT r.RoleName, r.RoleName FROM webpages_Roles r WHERE solranex_GetLookUp.queryidentifier = 70 ORDER BY r.RoleName)
    UNION ALL
    (SELECT c.Code, c.NumericCode::varchar FROM Currency c WHERE solranex_GetLookUp.queryidentifier = 24 ORDER BY c.Code)
    UNION ALL
    (SELECT b.Name, b.Id::varchar FROM BankConfiguration bc JOIN Bank b ON b.Id = bc.BankId
      WHERE solranex_GetLookUp.queryidentifier = 45 AND bc.mVisaBin = solranex_GetLookUp.mvisabin ORDER BY b.Id)
    UNION ALL
    (SELECT i.SerialNumber, i.Id::varchar FROM InventoryTerminal i
      WHERE solranex_GetLookUp.queryidentifier = 30 AND NOT i.IsDeleted AND i.TerminalNodeId IS NULL
        AND i.BankId = solranex_GetLookUp.bankid AND i.TerminalTypeId = solranex_GetLookUp.terminaltypeid ORDER BY i.SerialNumber)
    UNION ALL
    (SELECT (m.MerchantId::varchar || ' - ' || m.MerchantName)::varchar, m.MerchantRefId::varchar FROM Merchant m
      WHERE (solranex_GetLookUp.queryidentifier = 33 OR (solranex_GetLookUp.queryidentifier = 4 AND m.IsAggregator))
        AND NOT m.IsDeleted
        AND (coalesce(solranex_GetLookUp.bankid, 0) = 0 OR m.BankId = solranex_GetLookUp.bankid) ORDER BY m.MerchantName)
    UNION ALL
    (SELECT f.Name, f.Id::varchar FROM TerminalFileCategory f WHERE solranex_GetLookUp.queryidentifier = 58 ORDER BY f.Id)
    UNION ALL
    (SELECT tt.TemplateName, tt.Id::varchar FROM TerminalTemplate tt
      WHERE solranex_GetLookUp.queryidentifier = 63 AND NOT tt.IsDeleted
        AND (tt.BankId IS NULL OR tt.BankId = solranex_GetLookUp.bankid) ORDER BY tt.TemplateName)
    UNION ALL
    (SELECT ty.TypeName, ty.Id::varchar FROM TerminalType ty WHERE solranex_GetLookUp.queryidentifier IN (64, 72) ORDER BY ty.Id)
    UNION ALL
    (SELECT (c.Id || ' - ' || c.CatName)::varchar, c.Id::varchar FROM MerchantCategoryCode c
      WHERE solranex_GetLookUp.queryidentifier IN (21, 36) ORDER BY c.Id)
    UNION ALL
    (SELECT t.TemplateName, t.Id::varchar FROM BankMDRTemplate t
      WHERE solranex_GetLookUp.queryidentifier IN (16, 46) AND NOT t.IsDeleted AND t.BankId = solranex_GetLookUp.bankid
        AND (coalesce(solranex_GetLookUp.terminaltypeid, 0) = 0 OR t.TerminalTypeId = solranex_GetLookUp.terminaltypeid)
      ORDER BY t.TemplateName)
    UNION ALL
    (SELECT t.TerminalId::varchar, t.NodeId::varchar FROM TerminalMerchant tm JOIN Terminal t ON t.NodeId = tm.NodeId
      WHERE solranex_GetLookUp.queryidentifier IN (42, 62) AND tm.MerchantRefId = solranex_GetLookUp.merchantrefid ORDER BY t.TerminalId)
    UNION ALL
    (SELECT s.Name, s.Id::varchar FROM InventoryItemStatus s WHERE solranex_GetLookUp.queryidentifier IN (31, 59) ORDER BY s.Id)
    UNION ALL
    (SELECT (t.TerminalId || coalesce(' - ' || t.Name, ''))::varchar, t.NodeId::varchar FROM Terminal t
      WHERE solranex_GetLookUp.queryidentifier = 32 AND NOT t.IsDeleted AND t.BankId = solranex_GetLookUp.bankid
        AND (solranex_GetLookUp.merchantrefid IS NULL OR t.NodeId IN
             (SELECT tm.NodeId FROM TerminalMerchant tm WHERE tm.MerchantRefId = solranex_GetLookUp.merchantrefid))
      ORDER BY t.TerminalId)
    UNION ALL
    (SELECT m.ModelName, m.Id::varchar FROM TerminalModel m
      WHERE solranex_GetLookUp.queryidentifier = 60 AND m.TerminalTypeId = solranex_GetLookUp.terminaltypeid ORDER BY m.ModelName)
    UNION ALL
    (SELECT f.Name, f.Id::varchar FROM CommunicationMessageFormat f WHERE solranex_GetLookUp.queryidentifier = 1 ORDER BY f.Name)
    UNION ALL
    (SELECT h.HostName, h.HostRefId::varchar FROM Host h
      WHERE solranex_GetLookUp.queryidentifier = 29 AND (coalesce(solranex_GetLookUp.bankid, 0) = 0 OR h.BankId = solranex_GetLookUp.bankid
            OR EXISTS (SELECT 1 FROM BankHost bh WHERE bh.HostRefId = h.HostRefId AND bh.BankId = solranex_GetLookUp.bankid))
      ORDER BY h.HostName)
    UNION ALL
    (SELECT c.CatName, c.Id::varchar FROM MerchantCategoryCode c WHERE solranex_GetLookUp.queryidentifier = 35 ORDER BY c.CatName)
    UNION ALL
    (SELECT (rc.Code::varchar || ' - ' || rc.Description)::varchar, rc.Code::varchar FROM TransactionResponseCode rc
      WHERE solranex_GetLookUp.queryidentifier = 68 ORDER BY rc.Code)
    UNION ALL
    (SELECT (m.MerchantId::varchar || ' - ' || m.MerchantName)::varchar, m.MerchantRefId::varchar FROM Merchant m
      WHERE solranex_GetLookUp.queryidentifier IN (38, 43) AND NOT m.IsDeleted
        AND (coalesce(solranex_GetLookUp.bankid, 0) = 0 OR m.BankId = solranex_GetLookUp.bankid)
        AND (solranex_GetLookUp.merchantrefid IS NULL OR m.MerchantRefId = solranex_GetLookUp.merchantrefid)
      ORDER BY m.MerchantName)
    UNION ALL
    (SELECT rt.RequestName, rt.Id::varchar FROM MerchantRequestTypes rt WHERE solranex_GetLookUp.queryidentifier = 47 ORDER BY rt.Id)
    UNION ALL
    (SELECT st.Name, st.Id::varchar FROM SupportTiecktSeverityTypes st WHERE solranex_GetLookUp.queryidentifier = 49 ORDER BY st.Id)
    UNION ALL
    (SELECT ts.TahweelSchemeName, ts.TahweelSchemeId FROM TahweelScheme ts
      WHERE solranex_GetLookUp.queryidentifier = 55 AND ts.CubeBankId = solranex_GetLookUp.bankid ORDER BY ts.TahweelSchemeName)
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
