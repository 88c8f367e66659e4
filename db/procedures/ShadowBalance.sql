-- Procedures of SOLRANEX.DBHelper.ShadowBalanceDBHelper on a transaction's way (Framework.Core.ValidateShadowBalance).

-- Moves the merchant's shadow balance (a row is opened at 0 on first use). trxnaction 1 books a debit (methodid 2) when
-- the balance less what is booked plus the limit covers it, else answers no row; 2 commits: a debit leaves the booked
-- and the current balance, a credit adds its net amount; 3 releases a booked debit.
CREATE OR REPLACE FUNCTION solranex_UpdateShadowBalance(merchantrefid int DEFAULT NULL, trxnamount numeric DEFAULT NULL,
    trxnaction int DEFAULT NULL, methodid int DEFAULT NULL, trxnnetamount numeric DEFAULT NULL,
    checkbalancewithwithdrawal boolean DEFAULT false, excludebalancelimit boolean DEFAULT false, txntypeid int DEFAULT NULL,
    originaltxnamount numeric DEFAULT NULL, decimalplace int DEFAULT NULL, bankid bigint DEFAULT NULL)
RETURNS SETOF ShadowBalance AS $$
    INSERT INTO ShadowBalance (MerchantRefId) VALUES (merchantrefid) ON CONFLICT DO NOTHING;
    UPDATE ShadowBalance s SET
        BookedBalance = s.BookedBalance + CASE WHEN methodid <> 2 THEN 0 WHEN trxnaction = 1 THEN trxnamount
                                               ELSE -least(trxnamount, s.BookedBalance) END,
        CurrentBalance = s.CurrentBalance + CASE WHEN trxnaction <> 2 THEN 0 WHEN methodid = 2 THEN -trxnamount
                                                 ELSE coalesce(trxnnetamount, trxnamount) END
    WHERE s.MerchantRefId = solranex_UpdateShadowBalance.merchantrefid
      AND (trxnaction <> 1 OR methodid <> 2
           OR s.CurrentBalance - s.BookedBalance + CASE WHEN coalesce(excludebalancelimit, false) THEN 0 ELSE s.BalanceLimit END
              >= trxnamount)
    RETURNING s.*
$$ LANGUAGE sql;
