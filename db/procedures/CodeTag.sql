-- Procedure of CodeTagDBHelper (issue 25): the terminals whose code tags (static QR) a merchant prints, with their
-- wallet and mVisa accounts: of one merchant (and, with withchild, of its sub-merchants), of a bank (typeid 1: its
-- merchants that are no aggregators, 2: its aggregators and their merchants), of a branch or one terminal; one
-- wallet or mVisa account picks its terminal.
CREATE OR REPLACE FUNCTION solranex_GetParentChildWallet(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    bankid bigint DEFAULT NULL, merchantrefid int DEFAULT NULL, withchild boolean DEFAULT false, nodeid int DEFAULT NULL,
    merchantbranchid bigint DEFAULT NULL, merchantcreationdatefrom timestamp DEFAULT NULL, merchantcreationdateto timestamp DEFAULT NULL,
    typeid int DEFAULT NULL, walletaccountid bigint DEFAULT NULL, mvisaaccountid bigint DEFAULT NULL)
RETURNS TABLE (MerchantRefId int, MerchantId numeric, MerchantName varchar, Address varchar, BankId bigint, MerchantBranchId bigint,
    NodeId int, TerminalId numeric, TerminalName varchar, IsTahweel boolean, IsMVisa boolean, WalletAccountId bigint,
    mVisaAccountId bigint, TotalCount int) AS $$
    SELECT m.MerchantRefId, m.MerchantId, m.MerchantName, m.Address1, m.BankId, tm.MerchantBranchId, t.NodeId, t.TerminalId, t.Name,
        t.IsTahweel, t.IsMVisa, t.WalletAccountId, t.mVisaAccountId, (count(*) OVER ())::int
    FROM TerminalMerchant tm
    JOIN Terminal t ON t.NodeId = tm.NodeId AND NOT t.IsDeleted
    JOIN Merchant m ON m.MerchantRefId = tm.MerchantRefId AND NOT m.IsDeleted
    WHERE (coalesce(solranex_GetParentChildWallet.bankid, 0) = 0 OR m.BankId = solranex_GetParentChildWallet.bankid)
      AND (coalesce(solranex_GetParentChildWallet.merchantrefid, 0) = 0 OR m.MerchantRefId = solranex_GetParentChildWallet.merchantrefid
           OR (solranex_GetParentChildWallet.withchild AND solranex_GetParentChildWallet.merchantrefid IN (m.MerchantParentId, m.AggregatorId)))
      AND (coalesce(solranex_GetParentChildWallet.nodeid, 0) = 0 OR t.NodeId = solranex_GetParentChildWallet.nodeid)
      AND (coalesce(solranex_GetParentChildWallet.merchantbranchid, 0) = 0 OR tm.MerchantBranchId = solranex_GetParentChildWallet.merchantbranchid)
      AND (solranex_GetParentChildWallet.merchantcreationdatefrom IS NULL OR m.CreationDate >= solranex_GetParentChildWallet.merchantcreationdatefrom)
      AND (solranex_GetParentChildWallet.merchantcreationdateto IS NULL OR m.CreationDate < solranex_GetParentChildWallet.merchantcreationdateto + interval '1 day')
      AND (coalesce(solranex_GetParentChildWallet.typeid, 0) = 0 OR (solranex_GetParentChildWallet.typeid = 1 AND NOT m.IsAggregator AND m.AggregatorId IS NULL)
           OR (solranex_GetParentChildWallet.typeid = 2 AND (m.IsAggregator OR m.AggregatorId IS NOT NULL)))
      AND (solranex_GetParentChildWallet.walletaccountid IS NULL OR t.WalletAccountId = solranex_GetParentChildWallet.walletaccountid)
      AND (solranex_GetParentChildWallet.mvisaaccountid IS NULL OR t.mVisaAccountId = solranex_GetParentChildWallet.mvisaaccountid)
    ORDER BY m.MerchantName, t.TerminalId
    OFFSET greatest(solranex_GetParentChildWallet.displaystart, 0) LIMIT CASE WHEN solranex_GetParentChildWallet.displaylength > 0 THEN solranex_GetParentChildWallet.displaylength END
$$ LANGUAGE sql;
