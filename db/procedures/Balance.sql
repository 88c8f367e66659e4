-- Procedures of AMSTransactionsDBHelper (a merchant's balance movements, one or more per transaction) and of
-- ShadowBalanceDBHelper.UpdateShadowBalance (the merchant's shadow balance: TrxnAction 1 books a debit against the
-- balance and its limit, refusing it with no row when it does not fit; 2 commits a credit or a booked debit; 3 releases
-- a booked debit; MethodId 1 credit, 2 debit).

CREATE OR REPLACE FUNCTION solranex_AMSTransactionInsert(txnid bigint DEFAULT NULL, transactiontypeid int DEFAULT NULL,
    amount numeric DEFAULT NULL, crdrtype numeric DEFAULT NULL, mdrcalcvalue numeric DEFAULT NULL, convfees numeric DEFAULT NULL,
    tips numeric DEFAULT NULL, acqfees numeric DEFAULT NULL, netamount numeric DEFAULT NULL, consumeramount numeric DEFAULT NULL,
    merchantrefid int DEFAULT NULL, issettled boolean DEFAULT NULL, iswithdrawal boolean DEFAULT NULL,
    issuspect boolean DEFAULT NULL, externalreferenceid varchar DEFAULT NULL, createdatetime timestamp DEFAULT NULL,
    updatedatetime timestamp DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO AMSTransactions (TxnId, TransactionTypeId, Amount, CRDRType, MDRCalcValue, ConvFees, Tips, AcqFees, NetAmount,
        ConsumerAmount, MerchantRefID, IsSettled, IsWithdrawal, IsSuspect, ExternalReferenceId, CreateDateTime, UpdateDateTime)
    VALUES (txnid, coalesce(transactiontypeid, 0), coalesce(amount, 0), coalesce(crdrtype, 0), coalesce(mdrcalcvalue, 0),
        coalesce(convfees, 0), coalesce(tips, 0), coalesce(acqfees, 0), coalesce(netamount, 0), coalesce(consumeramount, 0),
        merchantrefid, coalesce(issettled, false), coalesce(iswithdrawal, false), coalesce(issuspect, false),
        externalreferenceid, coalesce(createdatetime, now()), coalesce(updatedatetime, now()))
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_AMSTransactionUpdate(id bigint DEFAULT NULL, txnid bigint DEFAULT NULL,
    transactiontypeid int DEFAULT NULL, amount numeric DEFAULT NULL, crdrtype numeric DEFAULT NULL,
    mdrcalcvalue numeric DEFAULT NULL, convfees numeric DEFAULT NULL, tips numeric DEFAULT NULL, acqfees numeric DEFAULT NULL,
    netamount numeric DEFAULT NULL, consumeramount numeric DEFAULT NULL, merchantrefid int DEFAULT NULL,
    issettled boolean DEFAULT NULL, iswithdrawal boolean DEFAULT NULL, issuspect boolean DEFAULT NULL,
    externalreferenceid varchar DEFAULT NULL, updatedatetime timestamp DEFAULT NULL)
RETURNS void AS $$
#variable_conflict use_variable
BEGIN
    UPDATE AMSTransactions a SET TxnId = txnid, TransactionTypeId = coalesce(transactiontypeid, 0), Amount = coalesce(amount, 0),
            CRDRType = coalesce(crdrtype, 0), MDRCalcValue = coalesce(mdrcalcvalue, 0), ConvFees = coalesce(convfees, 0),
            Tips = coalesce(tips, 0), AcqFees = coalesce(acqfees, 0), NetAmount = coalesce(netamount, 0),
            ConsumerAmount = coalesce(consumeramount, 0), MerchantRefID = merchantrefid, IsSettled = coalesce(issettled, false),
            IsWithdrawal = coalesce(iswithdrawal, false), IsSuspect = coalesce(issuspect, false),
            ExternalReferenceId = externalreferenceid, UpdateDateTime = coalesce(updatedatetime, now())
        WHERE a.Id = solranex_AMSTransactionUpdate.id;
END
$$ LANGUAGE plpgsql;

CREATE OR REPLACE FUNCTION solranex_AMSTransactionSelectByTxnId(txnid bigint DEFAULT NULL)
RETURNS SETOF AMSTransactions AS $$
    SELECT * FROM AMSTransactions a WHERE a.TxnId = solranex_AMSTransactionSelectByTxnId.txnid ORDER BY a.Id LIMIT 1
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_UpdateShadowBalance(merchantrefid int DEFAULT NULL, trxnamount numeric DEFAULT NULL,
    trxnaction int DEFAULT NULL, methodid int DEFAULT NULL, trxnnetamount numeric DEFAULT NULL,
    checkbalancewithwithdrawal boolean DEFAULT NULL, excludebalancelimit boolean DEFAULT NULL, txntypeid int DEFAULT NULL,
    originaltxnamount numeric DEFAULT NULL, decimalplace int DEFAULT NULL, bankid bigint DEFAULT NULL)
RETURNS SETOF ShadowBalance AS $$
#variable_conflict use_variable
DECLARE
    net numeric := abs(coalesce(trxnnetamount, trxnamount, 0));
    debit boolean := methodid = 2;
    b ShadowBalance;
    room numeric;
BEGIN
    INSERT INTO ShadowBalance (MerchantRefId) VALUES (merchantrefid) ON CONFLICT DO NOTHING;
    SELECT * INTO b FROM ShadowBalance s WHERE s.MerchantRefId = merchantrefid FOR UPDATE;
    room := b.CurrentBalance - b.BookedBalance + CASE WHEN coalesce(excludebalancelimit, false) THEN 0 ELSE b.BalanceLimit END;
    IF trxnaction = 1 AND debit THEN
        IF room < net THEN
            RETURN;
        END IF;
        b.BookedBalance := b.BookedBalance + net;
    ELSIF trxnaction = 2 AND debit THEN
        b.BookedBalance := greatest(b.BookedBalance - net, 0);
        b.CurrentBalance := b.CurrentBalance - net;
    ELSIF trxnaction = 2 THEN
        b.CurrentBalance := b.CurrentBalance + net;
    ELSIF trxnaction = 3 AND debit THEN
        b.BookedBalance := greatest(b.BookedBalance - net, 0);
    END IF;
    UPDATE ShadowBalance s SET CurrentBalance = b.CurrentBalance, BookedBalance = b.BookedBalance
    WHERE s.MerchantRefId = b.MerchantRefId;
    RETURN NEXT b;
END
$$ LANGUAGE plpgsql;
