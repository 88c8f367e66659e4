-- Procedures of SOLRANEX.DBHelper.AMSTransactionsDBHelper and MerchantSettlementDBHelper behind the Portal's AMS,
-- settlement and withdrawal pages (issue 19): a merchant's balance movements (AMSTransactions, one per approved
-- transaction: credits positive, debits negative) and its shadow balance. Amounts are in minor units.

-- A page of the balance movements of the search: of the bank (all when 0), of a merchant (the one selected, or the
-- user's own; a parent's or aggregator's sub-merchants), in the period, of a transaction, type, URN and kind (typeid 1
-- settled, 2 not settled nor suspect nor waiting in an approval batch, 3 suspect); newest first, each row carrying
-- the count and the totals of all matching rows.
CREATE OR REPLACE FUNCTION solranex_AMSTransactionSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    bankid bigint DEFAULT NULL, merchantrefid int DEFAULT NULL, selectedmerchantrefid int DEFAULT NULL,
    parentid int DEFAULT NULL, aggregatorid int DEFAULT NULL, startdate timestamp DEFAULT NULL,
    enddate timestamp DEFAULT NULL, trxnid bigint DEFAULT NULL, transactiontypeid int DEFAULT NULL, typeid int DEFAULT NULL,
    urn varchar DEFAULT NULL)
RETURNS TABLE (TxnId bigint, TrxnDate timestamp, MerchantID varchar, MerchantName varchar, TransactionTypeID bigint,
    TransactionType varchar, CRDRType numeric, Amount numeric, Tips numeric, ConvFees numeric, AcqFees numeric,
    MDRCalcValue numeric, NetAmount bigint, ConsumerAmount numeric, TotalCount int, TotalAmount numeric,
    TotalNetAmount numeric) AS $$
    SELECT a.TxnId, coalesce(t.Date, a.CreateDateTime), m.MerchantId::varchar, m.MerchantName, a.TransactionTypeId::bigint,
           lt.TransactionTypeName, a.CRDRType, a.Amount, coalesce(a.Tips, 0), coalesce(a.ConvFees, 0), a.AcqFees,
           a.MDRCalcValue, a.NetAmount::bigint, a.ConsumerAmount, (count(*) OVER ())::int,
           coalesce(sum(a.Amount) OVER (), 0), coalesce(sum(a.NetAmount) OVER (), 0)
    FROM AMSTransactions a
    JOIN Merchant m ON m.MerchantRefId = a.MerchantRefID
    LEFT JOIN Transactions t ON t.ID = a.TxnId
    LEFT JOIN LookupTransactionType lt ON lt.TransactionTypeId = a.TransactionTypeId
    WHERE (coalesce(solranex_AMSTransactionSearch.bankid, 0) = 0 OR m.BankId = solranex_AMSTransactionSearch.bankid)
      AND (solranex_AMSTransactionSearch.selectedmerchantrefid IS NULL OR a.MerchantRefID = solranex_AMSTransactionSearch.selectedmerchantrefid)
      AND (solranex_AMSTransactionSearch.merchantrefid IS NULL OR a.MerchantRefID = solranex_AMSTransactionSearch.merchantrefid
           OR m.MerchantParentId = solranex_AMSTransactionSearch.parentid OR m.AggregatorId = solranex_AMSTransactionSearch.aggregatorid)
      AND (coalesce(solranex_AMSTransactionSearch.aggregatorid, 0) = 0 OR m.AggregatorId = solranex_AMSTransactionSearch.aggregatorid
           OR a.MerchantRefID = solranex_AMSTransactionSearch.aggregatorid)
      AND (solranex_AMSTransactionSearch.startdate IS NULL OR coalesce(t.Date, a.CreateDateTime) >= solranex_AMSTransactionSearch.startdate)
      AND (solranex_AMSTransactionSearch.enddate IS NULL OR coalesce(t.Date, a.CreateDateTime) <= solranex_AMSTransactionSearch.enddate)
      AND (coalesce(solranex_AMSTransactionSearch.trxnid, 0) = 0 OR a.TxnId = solranex_AMSTransactionSearch.trxnid)
      AND (coalesce(solranex_AMSTransactionSearch.transactiontypeid, 0) = 0 OR a.TransactionTypeId = solranex_AMSTransactionSearch.transactiontypeid)
      AND (nullif(solranex_AMSTransactionSearch.urn, '') IS NULL OR t.URN = solranex_AMSTransactionSearch.urn)
      AND CASE coalesce(solranex_AMSTransactionSearch.typeid, 0)
              WHEN 1 THEN a.IsSettled
              WHEN 2 THEN NOT a.IsSettled AND NOT a.IsSuspect AND NOT EXISTS (SELECT 1 FROM ApprovalBatchDetail d
                  JOIN ApprovalBatch ab ON ab.ID = d.BatchId WHERE d.TxnId = a.TxnId AND ab.Status = 0)
              WHEN 3 THEN a.IsSuspect
              ELSE true END
    ORDER BY a.Id DESC
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_AMSTransactionSelectByTxnId(txnid bigint DEFAULT NULL)
RETURNS SETOF AMSTransactions AS $$
    SELECT * FROM AMSTransactions a WHERE a.TxnId = solranex_AMSTransactionSelectByTxnId.txnid ORDER BY a.Id LIMIT 1
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_AMSTransactionUpdate(id bigint DEFAULT NULL, txnid bigint DEFAULT NULL,
    transactiontypeid int DEFAULT NULL, amount numeric DEFAULT NULL, crdrtype numeric DEFAULT NULL,
    mdrcalcvalue numeric DEFAULT NULL, convfees numeric DEFAULT NULL, tips numeric DEFAULT NULL, acqfees numeric DEFAULT NULL,
    netamount numeric DEFAULT NULL, consumeramount numeric DEFAULT NULL, merchantrefid int DEFAULT NULL,
    issettled boolean DEFAULT false, iswithdrawal boolean DEFAULT false, issuspect boolean DEFAULT false,
    externalreferenceid varchar DEFAULT NULL)
RETURNS void AS $$
    UPDATE AMSTransactions a SET
        TxnId = solranex_AMSTransactionUpdate.txnid,
        TransactionTypeId = solranex_AMSTransactionUpdate.transactiontypeid,
        Amount = solranex_AMSTransactionUpdate.amount, CRDRType = solranex_AMSTransactionUpdate.crdrtype,
        MDRCalcValue = solranex_AMSTransactionUpdate.mdrcalcvalue, ConvFees = solranex_AMSTransactionUpdate.convfees,
        Tips = solranex_AMSTransactionUpdate.tips, AcqFees = solranex_AMSTransactionUpdate.acqfees,
        NetAmount = solranex_AMSTransactionUpdate.netamount,
        ConsumerAmount = solranex_AMSTransactionUpdate.consumeramount,
        MerchantRefID = solranex_AMSTransactionUpdate.merchantrefid,
        IsSettled = coalesce(solranex_AMSTransactionUpdate.issettled, false),
        IsWithdrawal = coalesce(solranex_AMSTransactionUpdate.iswithdrawal, false),
        IsSuspect = coalesce(solranex_AMSTransactionUpdate.issuspect, false),
        ExternalReferenceId = solranex_AMSTransactionUpdate.externalreferenceid, UpdateDateTime = now()
    WHERE a.Id = solranex_AMSTransactionUpdate.id
$$ LANGUAGE sql;

-- What each merchant of the bank (or the one given) may withdraw: its shadow balance less what is booked.
CREATE OR REPLACE FUNCTION solranex_MerchantsAvailableWithdrawalBalance(bankid bigint DEFAULT NULL,
    merchantrefid int DEFAULT NULL)
RETURNS TABLE (MerchantRefID int, Amount numeric, IsWithdrawal boolean) AS $$
    SELECT m.MerchantRefId, coalesce(s.CurrentBalance - s.BookedBalance, 0), false
    FROM Merchant m LEFT JOIN ShadowBalance s ON s.MerchantRefId = m.MerchantRefId
    WHERE NOT m.IsDeleted
      AND (coalesce(solranex_MerchantsAvailableWithdrawalBalance.bankid, 0) = 0 OR m.BankId = solranex_MerchantsAvailableWithdrawalBalance.bankid)
      AND (solranex_MerchantsAvailableWithdrawalBalance.merchantrefid IS NULL
           OR m.MerchantRefId = solranex_MerchantsAvailableWithdrawalBalance.merchantrefid)
    ORDER BY m.MerchantRefId
$$ LANGUAGE sql;

-- The settlement report of the bank's merchants (or one) for the period, per merchant and transaction type: settlement
-- type 1 the approved transactions' balance movements (amount and net amount), 2 the approved inquiries (transactions
-- of no amount), 4 the declined transactions.
CREATE OR REPLACE FUNCTION solranex_MerchantSettlementReport(bankid bigint DEFAULT NULL, merchantrefid bigint DEFAULT NULL,
    datefrom timestamp DEFAULT NULL, dateto timestamp DEFAULT NULL, settlementtype int DEFAULT 1)
RETURNS TABLE (MerchantId bigint, MerchantName varchar, TxnTypeId int, TransactionCount int, TotalAmount numeric,
    NetAmount numeric, FeeAmount numeric) AS $$
    SELECT m.MerchantId::bigint, m.MerchantName, t.TxnTypeId, count(*)::int,
           coalesce(sum(CASE WHEN settlementtype = 1 THEN a.Amount ELSE t.Amount END), 0),
           coalesce(sum(CASE WHEN settlementtype = 1 THEN a.NetAmount ELSE 0 END), 0), 0::numeric
    FROM Transactions t
    JOIN Merchant m ON m.MerchantRefId = t.MerchantRefId
    LEFT JOIN AMSTransactions a ON a.TxnId = t.ID
    WHERE (coalesce(solranex_MerchantSettlementReport.bankid, 0) = 0 OR m.BankId = solranex_MerchantSettlementReport.bankid)
      AND (solranex_MerchantSettlementReport.merchantrefid IS NULL OR m.MerchantRefId = solranex_MerchantSettlementReport.merchantrefid)
      AND (solranex_MerchantSettlementReport.datefrom IS NULL OR t.Date >= solranex_MerchantSettlementReport.datefrom)
      AND (solranex_MerchantSettlementReport.dateto IS NULL OR t.Date < solranex_MerchantSettlementReport.dateto::date + 1)
      AND CASE settlementtype WHEN 1 THEN a.Id IS NOT NULL
                              WHEN 2 THEN t.ResponseCode = 0 AND coalesce(t.Amount, 0) = 0
                              WHEN 4 THEN t.ResponseCode <> 0
                              ELSE false END
    GROUP BY m.MerchantId, m.MerchantName, t.TxnTypeId
    ORDER BY 1, t.TxnTypeId
$$ LANGUAGE sql;
