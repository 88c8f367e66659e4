-- Procedures of an aggregator's view of its merchants' balances (issue 21; SOLRANEX.DBHelper.AggAMSTransactionsDBHelper
-- and WithdrawalHistoryDBHelper): the balance movements (AMSTransactions, minor units) of the merchants whose
-- AggregatorId is the aggregator's MerchantRefId, open until a withdrawal takes them (their WithdrawalAMSId names the
-- merchant's withdrawal movement); withdrawal movements themselves are IsWithdrawal.

-- A page of the open movements of an aggregator's merchants (any aggregator's when 0) of the bank: of one merchant, a
-- period, an amount and a net (due) amount range; newest first, each row carrying the count and totals of the search.
CREATE OR REPLACE FUNCTION solranex_AggAMSTransactionSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    bankid bigint DEFAULT NULL, merchantrefid bigint DEFAULT NULL, startdate timestamp DEFAULT NULL,
    enddate timestamp DEFAULT NULL, aggregatorid bigint DEFAULT NULL, amountfrom numeric DEFAULT NULL,
    amountto numeric DEFAULT NULL, duefrom numeric DEFAULT NULL, dueto numeric DEFAULT NULL)
RETURNS TABLE (AMSTransactionId bigint, TxnId bigint, TrxnDate timestamp, MerchantRefID varchar, MerchantId varchar,
    MerchantName varchar, TransactionType varchar, Amount numeric, MDRCalcValue numeric, SettBankAccNumber varchar,
    WithdrawalAmount numeric, IsWithdrawal boolean, TotalCount int, TotalAmount numeric, TotalNetAmount numeric) AS $$
    SELECT a.Id, a.TxnId, coalesce(t.Date, a.CreateDateTime), m.MerchantRefId::varchar, m.MerchantId::varchar,
           m.MerchantName, lt.TransactionTypeName, coalesce(a.Amount, 0), coalesce(a.MDRCalcValue, 0), s.SettBankAccNumber,
           coalesce(a.NetAmount, 0), false, (count(*) OVER ())::int, coalesce(sum(a.Amount) OVER (), 0),
           coalesce(sum(a.NetAmount) OVER (), 0)
    FROM AMSTransactions a
    JOIN Merchant m ON m.MerchantRefId = a.MerchantRefID
    LEFT JOIN Transactions t ON t.ID = a.TxnId
    LEFT JOIN LookupTransactionType lt ON lt.TransactionTypeId = a.TransactionTypeId
    LEFT JOIN MerchantSettlement s ON s.Id = m.SettlementId
    WHERE NOT a.IsWithdrawal AND a.WithdrawalAMSId IS NULL
      AND CASE WHEN coalesce(solranex_AggAMSTransactionSearch.aggregatorid, 0) = 0 THEN m.AggregatorId IS NOT NULL
               ELSE m.AggregatorId = solranex_AggAMSTransactionSearch.aggregatorid END
      AND (coalesce(solranex_AggAMSTransactionSearch.bankid, 0) = 0 OR m.BankId = solranex_AggAMSTransactionSearch.bankid)
      AND (coalesce(solranex_AggAMSTransactionSearch.merchantrefid, 0) = 0 OR m.MerchantRefId = solranex_AggAMSTransactionSearch.merchantrefid)
      AND (solranex_AggAMSTransactionSearch.startdate IS NULL OR coalesce(t.Date, a.CreateDateTime) >= solranex_AggAMSTransactionSearch.startdate)
      AND (solranex_AggAMSTransactionSearch.enddate IS NULL OR coalesce(t.Date, a.CreateDateTime) <= solranex_AggAMSTransactionSearch.enddate)
      AND (solranex_AggAMSTransactionSearch.amountfrom IS NULL OR a.Amount >= solranex_AggAMSTransactionSearch.amountfrom)
      AND (solranex_AggAMSTransactionSearch.amountto IS NULL OR a.Amount <= solranex_AggAMSTransactionSearch.amountto)
      AND (solranex_AggAMSTransactionSearch.duefrom IS NULL OR a.NetAmount >= solranex_AggAMSTransactionSearch.duefrom)
      AND (solranex_AggAMSTransactionSearch.dueto IS NULL OR a.NetAmount <= solranex_AggAMSTransactionSearch.dueto)
    ORDER BY a.Id DESC
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_AggAMSTransactionSelect(amstransactionid bigint DEFAULT NULL)
RETURNS TABLE (AMSTransactionId bigint, TxnId bigint, TransactionTypeId int, Amount numeric, CRDRType numeric,
    MDRCalcValue numeric, ConvFees numeric, Tips numeric, AcqFees numeric, NetAmount numeric, CreateDateTime timestamp,
    UpdateDateTime timestamp, ConsumerAmount numeric, IsSettled boolean, MerchantRefID bigint, IsWithdrawal boolean,
    WithdrawalAMSId bigint) AS $$
    SELECT a.Id, a.TxnId, a.TransactionTypeId, a.Amount, a.CRDRType, a.MDRCalcValue, a.ConvFees, a.Tips, a.AcqFees,
           a.NetAmount, coalesce(a.CreateDateTime, now()::timestamp), a.UpdateDateTime, a.ConsumerAmount, a.IsSettled,
           a.MerchantRefID, a.IsWithdrawal, a.WithdrawalAMSId
    FROM AMSTransactions a WHERE a.Id = solranex_AggAMSTransactionSelect.amstransactionid
$$ LANGUAGE sql;

-- The listed open movements of the merchant are withdrawn by the merchant's newest withdrawal movement (the one the
-- withdrawal has just recorded).
CREATE OR REPLACE FUNCTION solranex_UpdateAggAMSTransactionWithdrawalAMSIdByMerchantRefId(ids bigint[] DEFAULT NULL,
    merchantrefid bigint DEFAULT NULL)
RETURNS int AS $$
    WITH changed AS (
        UPDATE AMSTransactions a SET UpdateDateTime = now(),
            WithdrawalAMSId = (SELECT max(w.Id) FROM AMSTransactions w WHERE w.IsWithdrawal AND w.TransactionTypeId = 1000
                               AND w.MerchantRefID = solranex_UpdateAggAMSTransactionWithdrawalAMSIdByMerchantRefId.merchantrefid)
        WHERE a.Id = ANY (ids) AND a.MerchantRefID = solranex_UpdateAggAMSTransactionWithdrawalAMSIdByMerchantRefId.merchantrefid
          AND NOT a.IsWithdrawal AND a.WithdrawalAMSId IS NULL
        RETURNING a.Id)
    SELECT count(*)::int FROM changed
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_AggWithdrawalHistoryInsert(aggregatorid bigint DEFAULT NULL, amount numeric DEFAULT NULL,
    merchantscount int DEFAULT NULL, userid int DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO AggWithdrawalHistory (AggregatorId, Amount, MerchantsCount, UserId) VALUES (aggregatorid, amount, merchantscount, userid)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_AggWithdrawalHistoryDetailsInsert(withdrawalhistoryid bigint DEFAULT NULL,
    merchantrefid bigint DEFAULT NULL, amount numeric DEFAULT NULL, amsid bigint DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO AggWithdrawalHistoryDetails (WithdrawalHistoryId, MerchantRefId, Amount, AMSId)
    VALUES (withdrawalhistoryid, merchantrefid, amount, amsid)
    RETURNING Id
$$ LANGUAGE sql;

-- A page of an aggregator's withdrawals made in the period, newest first.
CREATE OR REPLACE FUNCTION solranex_AggWithdrawalHistorySearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    aggregatorid bigint DEFAULT NULL, startdate timestamp DEFAULT NULL, enddate timestamp DEFAULT NULL)
RETURNS TABLE (Id bigint, CreateDate timestamp, Amount numeric, MerchantsCount int, UserName varchar, TotalCount int) AS $$
    SELECT h.Id, h.CreateDate, h.Amount, h.MerchantsCount, u.UserName, (count(*) OVER ())::int
    FROM AggWithdrawalHistory h LEFT JOIN UserProfile u ON u.UserId = h.UserId
    WHERE h.AggregatorId = solranex_AggWithdrawalHistorySearch.aggregatorid
      AND (solranex_AggWithdrawalHistorySearch.startdate IS NULL OR h.CreateDate >= solranex_AggWithdrawalHistorySearch.startdate)
      AND (solranex_AggWithdrawalHistorySearch.enddate IS NULL OR h.CreateDate <= solranex_AggWithdrawalHistorySearch.enddate)
    ORDER BY h.Id DESC
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

-- What a withdrawal took from each of its merchants (or one), with how many movements it withdrew.
CREATE OR REPLACE FUNCTION solranex_AggWithdrawalHistoryDetailsSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    withdrawalhistoryid bigint DEFAULT NULL, merchantrefid bigint DEFAULT NULL)
RETURNS TABLE (Id bigint, WithdrawalHistoryId bigint, MerchantRefID bigint, MerchantId varchar, MerchantName varchar,
    Amount numeric, AMSId bigint, TransactionsCount int, TotalCount int) AS $$
    SELECT d.Id, d.WithdrawalHistoryId, d.MerchantRefId, m.MerchantId::varchar, m.MerchantName, d.Amount, d.AMSId,
           (SELECT count(*) FROM AMSTransactions a WHERE a.WithdrawalAMSId = d.AMSId)::int, (count(*) OVER ())::int
    FROM AggWithdrawalHistoryDetails d JOIN Merchant m ON m.MerchantRefId = d.MerchantRefId
    WHERE d.WithdrawalHistoryId = solranex_AggWithdrawalHistoryDetailsSearch.withdrawalhistoryid
      AND (coalesce(solranex_AggWithdrawalHistoryDetailsSearch.merchantrefid, 0) = 0
           OR d.MerchantRefId = solranex_AggWithdrawalHistoryDetailsSearch.merchantrefid)
    ORDER BY m.MerchantName, d.Id
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;
