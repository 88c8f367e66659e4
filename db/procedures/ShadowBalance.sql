-- Procedures of SOLRANEX.DBHelper.ShadowBalanceDBHelper on a transaction's way (Framework.Core.ValidateShadowBalance).

-- Moves the merchant's shadow balance (a row is opened at 0 on first use). trxnaction 1 books a debit (methodid 2) when
-- the balance less what is booked plus the limit covers it, else answers no row; 2 commits: a debit leaves the booked
-- and the current balance, a credit adds its net amount; 3 releases a booked debit. Each change leaves its audit row
-- (ShadowBalanceAudit: the balances before and after; the row is locked first, so that "before" is the balance changed).
CREATE OR REPLACE FUNCTION solranex_UpdateShadowBalance(merchantrefid int DEFAULT NULL, trxnamount numeric DEFAULT NULL,
    trxnaction int DEFAULT NULL, methodid int DEFAULT NULL, trxnnetamount numeric DEFAULT NULL,
    checkbalancewithwithdrawal boolean DEFAULT false, excludebalancelimit boolean DEFAULT false, txntypeid int DEFAULT NULL,
    originaltxnamount numeric DEFAULT NULL, decimalplace int DEFAULT NULL, bankid bigint DEFAULT NULL)
RETURNS SETOF ShadowBalance AS $$
    INSERT INTO ShadowBalance (MerchantRefId) VALUES (merchantrefid) ON CONFLICT DO NOTHING;
    SELECT 1 FROM ShadowBalance s WHERE s.MerchantRefId = solranex_UpdateShadowBalance.merchantrefid FOR UPDATE;
    WITH old AS (SELECT * FROM ShadowBalance s WHERE s.MerchantRefId = solranex_UpdateShadowBalance.merchantrefid),
    changed AS (UPDATE ShadowBalance s SET
        BookedBalance = s.BookedBalance + CASE WHEN methodid <> 2 THEN 0 WHEN trxnaction = 1 THEN trxnamount
                                               ELSE -least(trxnamount, s.BookedBalance) END,
        CurrentBalance = s.CurrentBalance + CASE WHEN trxnaction <> 2 THEN 0 WHEN methodid = 2 THEN -trxnamount
                                                 ELSE coalesce(trxnnetamount, trxnamount) END
    WHERE s.MerchantRefId = solranex_UpdateShadowBalance.merchantrefid
      AND (trxnaction <> 1 OR methodid <> 2
           OR s.CurrentBalance - s.BookedBalance + CASE WHEN coalesce(excludebalancelimit, false) THEN 0 ELSE s.BalanceLimit END
              >= trxnamount)
    RETURNING s.*),
    audit AS (INSERT INTO ShadowBalanceAudit (MerchantRefId, AuditMessage, MethodId, TransactionTypeId)
        SELECT c.MerchantRefId, format('Merchant %s: %s of %s %s, transaction type %s: current balance %s -> %s, booked %s -> %s',
            m.MerchantId, CASE WHEN solranex_UpdateShadowBalance.methodid = 2 THEN 'debit' ELSE 'credit' END,
            solranex_UpdateShadowBalance.trxnamount::numeric(18, 2),
            CASE solranex_UpdateShadowBalance.trxnaction WHEN 1 THEN 'booked' WHEN 2 THEN 'committed' ELSE 'released' END,
            solranex_UpdateShadowBalance.txntypeid, o.CurrentBalance, c.CurrentBalance, o.BookedBalance, c.BookedBalance),
            solranex_UpdateShadowBalance.methodid, solranex_UpdateShadowBalance.txntypeid
        FROM changed c JOIN old o ON o.MerchantRefId = c.MerchantRefId JOIN Merchant m ON m.MerchantRefId = c.MerchantRefId
        WHERE (c.CurrentBalance, c.BookedBalance) IS DISTINCT FROM (o.CurrentBalance, o.BookedBalance))
    SELECT * FROM changed
$$ LANGUAGE sql;
