-- The lists of LookupDBHelper.GetLookup (Lookup/Fetch): DisplayName and Value of the entity named by queryidentifier
-- (Framework.Definitions.LookupEntities): Currency = 24 (the currencies, by their code), MvisaBin = 45 (the bank owning
-- an mVisa BIN, by its id); issue 20: AGENT = 2 and Bank = 8 (the banks, by id; one bank when bankid is given),
-- BankMerchantUsers = 17 and BankMerchantUsersAll = 18 (the users of the bank, or all, by user id; All with the deleted),
-- Tahweelmerchants = 53 (merchants by ref id), TidStatusReport = 67 (merchants by merchant id), Terminal = 57 and
-- TerminalsByBank = 61 (terminals of the bank or merchant, by node id), Tahweeltids = 56 (terminals by terminal id),
-- UserRoles = 70 (the roles by name).

-- (issue 15) Inventory = 30 (the bank's inventory terminals of the type not yet deployed, by serial), Merchant = 33
-- (the bank's merchants), TerminalFileCategory = 58, TerminalTemplates = 63 (the bank's templates and those of no
-- bank), TerminalType = 64.
-- (issue 25) ProblemType = 47 (the support tickets' problem types), SeverityType = 49, TerminalWithMerchantRefId = 66
-- (as Terminal), TahweelSchemeDetails = 55 (the bank's Tahweel schemes, by scheme id).
DROP FUNCTION IF EXISTS solranex_GetLookUp(int, bigint, varchar);
DROP FUNCTION IF EXISTS solranex_GetLookUp(int, bigint, varchar, int);
CREATE OR REPLACE FUNCTION solranex_GetLookUp(queryidentifier int DEFAULT NULL, bankid bigint DEFAULT NULL,
    mvisabin varchar DEFAULT NULL, terminaltypeid int DEFAULT NULL, merchantrefid int DEFAULT NULL)
RETURNS TABLE (DisplayName varchar, Value varchar) LANGUAGE sql STABLE AS $$
    (SELECT b.Name, b.Id::varchar FROM Bank b
      WHERE solranex_GetLookUp.queryidentifier IN (2, 8) AND (coalesce(solranex_GetLookUp.bankid, 0) = 0 OR b.Id = solranex_GetLookUp.bankid)
      ORDER BY b.Name)
    UNION ALL
    (SELECT p.UserName, p.UserId::varchar FROM UserProfile p
      WHERE solranex_GetLookUp.queryidentifier IN (17, 18) AND (solranex_GetLookUp.queryidentifier = 18 OR NOT p.IsDeleted)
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
    (SELECT c.Code, c.Code FROM Currency c WHERE solranex_GetLookUp.queryidentifier = 24 ORDER BY c.Code)
    UNION ALL
    (SELECT b.Name, b.Id::varchar FROM BankConfiguration bc JOIN Bank b ON b.Id = bc.BankId
      WHERE solranex_GetLookUp.queryidentifier = 45 AND bc.mVisaBin = solranex_GetLookUp.mvisabin ORDER BY b.Id)
    UNION ALL
    (SELECT i.SerialNumber, i.Id::varchar FROM InventoryTerminal i
      WHERE solranex_GetLookUp.queryidentifier = 30 AND NOT i.IsDeleted AND i.TerminalNodeId IS NULL
        AND i.BankId = solranex_GetLookUp.bankid AND i.TerminalTypeId = solranex_GetLookUp.terminaltypeid ORDER BY i.SerialNumber)
    UNION ALL
    (SELECT (m.MerchantId::varchar || ' - ' || m.MerchantName)::varchar, m.MerchantRefId::varchar FROM Merchant m
      WHERE solranex_GetLookUp.queryidentifier = 33 AND NOT m.IsDeleted
        AND (coalesce(solranex_GetLookUp.bankid, 0) = 0 OR m.BankId = solranex_GetLookUp.bankid) ORDER BY m.MerchantName)
    UNION ALL
    (SELECT f.Name, f.Id::varchar FROM TerminalFileCategory f WHERE solranex_GetLookUp.queryidentifier = 58 ORDER BY f.Id)
    UNION ALL
    (SELECT tt.TemplateName, tt.Id::varchar FROM TerminalTemplate tt
      WHERE solranex_GetLookUp.queryidentifier = 63 AND NOT tt.IsDeleted
        AND (tt.BankId IS NULL OR tt.BankId = solranex_GetLookUp.bankid) ORDER BY tt.TemplateName)
    UNION ALL
    (SELECT ty.TypeName, ty.Id::varchar FROM TerminalType ty WHERE solranex_GetLookUp.queryidentifier = 64 ORDER BY ty.Id)
    UNION ALL
    (SELECT rt.RequestName, rt.Id::varchar FROM MerchantRequestTypes rt WHERE solranex_GetLookUp.queryidentifier = 47 ORDER BY rt.Id)
    UNION ALL
    (SELECT st.Name, st.Id::varchar FROM SupportTiecktSeverityTypes st WHERE solranex_GetLookUp.queryidentifier = 49 ORDER BY st.Id)
    UNION ALL
    (SELECT ts.TahweelSchemeName, ts.TahweelSchemeId FROM TahweelScheme ts
      WHERE solranex_GetLookUp.queryidentifier = 55 AND ts.CubeBankId = solranex_GetLookUp.bankid ORDER BY ts.TahweelSchemeName)
$$;
