-- Procedures of SOLRANEX.DBHelper.TransactionDBHelper that the terminals' requests use. A transaction is answered with
-- Currency, the ISO code of its currency (CurrencyId is the ISO number).

CREATE OR REPLACE VIEW TransactionDataView AS
    SELECT t.*, c.Code AS Currency FROM Transactions t LEFT JOIN Currency c ON c.NumericCode = t.CurrencyId;

-- The last STAN of the merchant's batch on the terminal.
CREATE OR REPLACE FUNCTION solranex_TransactionSelectLastStan(merchantrefid int DEFAULT NULL, nodeid int DEFAULT NULL,
    batchno int DEFAULT NULL, terminaltypeid int DEFAULT NULL)
RETURNS varchar AS $$
    SELECT t.STAN FROM Transactions t
    WHERE t.MerchantRefId = solranex_TransactionSelectLastStan.merchantrefid
      AND t.TerminalNodeId = solranex_TransactionSelectLastStan.nodeid AND t.BatchNo = solranex_TransactionSelectLastStan.batchno
      AND (solranex_TransactionSelectLastStan.terminaltypeid IS NULL OR t.TerminalTypeId = solranex_TransactionSelectLastStan.terminaltypeid)
      AND t.STAN IS NOT NULL
    ORDER BY t.ID DESC LIMIT 1
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TransactionSelectByRRN(rrn varchar DEFAULT NULL, terminalid numeric DEFAULT NULL,
    merchantid numeric DEFAULT NULL)
RETURNS SETOF TransactionDataView AS $$
    SELECT * FROM TransactionDataView t
    WHERE t.RRN::varchar = solranex_TransactionSelectByRRN.rrn
      AND (solranex_TransactionSelectByRRN.terminalid IS NULL OR t.TerminalId = solranex_TransactionSelectByRRN.terminalid)
      AND (solranex_TransactionSelectByRRN.merchantid IS NULL OR t.MerchantId = solranex_TransactionSelectByRRN.merchantid)
    ORDER BY t.ID DESC LIMIT 1
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TransactionSelectByExternalReceiptNo(externalreceiptno varchar DEFAULT NULL,
    terminalid numeric DEFAULT NULL)
RETURNS SETOF TransactionDataView AS $$
    SELECT * FROM TransactionDataView t
    WHERE t.ExternalReceiptNo = solranex_TransactionSelectByExternalReceiptNo.externalreceiptno
      AND (solranex_TransactionSelectByExternalReceiptNo.terminalid IS NULL
           OR t.TerminalId = solranex_TransactionSelectByExternalReceiptNo.terminalid)
    ORDER BY t.ID DESC LIMIT 1
$$ LANGUAGE sql;

-- The last transaction of the merchant on the terminal, of any channel (QR payments included).
CREATE OR REPLACE FUNCTION solranex_TransactionSelectLastIncludeQR(merchantrefid int DEFAULT NULL, nodeid int DEFAULT NULL)
RETURNS SETOF TransactionDataView AS $$
    SELECT * FROM TransactionDataView t
    WHERE t.MerchantRefId = solranex_TransactionSelectLastIncludeQR.merchantrefid
      AND t.TerminalNodeId = solranex_TransactionSelectLastIncludeQR.nodeid
    ORDER BY t.ID DESC LIMIT 1
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TransactionSelectLastByMerchantId(merchantid numeric DEFAULT NULL, terminalid numeric DEFAULT NULL)
RETURNS SETOF TransactionDataView AS $$
    SELECT * FROM TransactionDataView t
    WHERE t.MerchantId = solranex_TransactionSelectLastByMerchantId.merchantid
      AND (solranex_TransactionSelectLastByMerchantId.terminalid IS NULL OR t.TerminalId = solranex_TransactionSelectLastByMerchantId.terminalid)
    ORDER BY t.ID DESC LIMIT 1
$$ LANGUAGE sql;

-- A page of the transactions in the period (of the merchant, bank, terminal when given), newest first, each row carrying
-- the totals of all matching rows: their count and the count and amount of the approved (ResponseCode 0) sales (TxnTypeId
-- 1), voids (3) and refunds (2).
CREATE OR REPLACE FUNCTION solranex_TransactionSearchByDate(startdate timestamp DEFAULT NULL, enddate timestamp DEFAULT NULL,
    merchantrefid int DEFAULT NULL, bankid bigint DEFAULT NULL, terminalid numeric DEFAULT NULL, displaystart int DEFAULT 0,
    displaylength int DEFAULT 10)
RETURNS TABLE (ID bigint, Amount numeric, CardNo varchar, ResponseCode int, CurrencyId int, Currency varchar, HostRefId int,
    TxnTypeId int, RRN numeric, ExternalReceiptNo varchar, STAN varchar, TotalCount int, TotalCountApprovedSale int,
    TotalAmntApprovedSale numeric, TotalCountApprovedVoid int, TotalAmntApprovedVoid numeric, TotalCountApprovedRefund int,
    TotalAmntApprovedRefund numeric) AS $$
    SELECT t.ID, t.Amount, t.CardNo, t.ResponseCode, t.CurrencyId::int, t.Currency, t.HostRefId, t.TxnTypeId, t.RRN,
        t.ExternalReceiptNo, t.STAN, (count(*) OVER ())::int,
        (count(*) FILTER (WHERE t.ResponseCode = 0 AND t.TxnTypeId = 1) OVER ())::int,
        coalesce(sum(t.Amount) FILTER (WHERE t.ResponseCode = 0 AND t.TxnTypeId = 1) OVER (), 0),
        (count(*) FILTER (WHERE t.ResponseCode = 0 AND t.TxnTypeId = 3) OVER ())::int,
        coalesce(sum(t.Amount) FILTER (WHERE t.ResponseCode = 0 AND t.TxnTypeId = 3) OVER (), 0),
        (count(*) FILTER (WHERE t.ResponseCode = 0 AND t.TxnTypeId = 2) OVER ())::int,
        coalesce(sum(t.Amount) FILTER (WHERE t.ResponseCode = 0 AND t.TxnTypeId = 2) OVER (), 0)
    FROM TransactionDataView t
    WHERE t.Date >= solranex_TransactionSearchByDate.startdate AND t.Date <= solranex_TransactionSearchByDate.enddate
      AND (solranex_TransactionSearchByDate.merchantrefid IS NULL OR t.MerchantRefId = solranex_TransactionSearchByDate.merchantrefid)
      AND (solranex_TransactionSearchByDate.terminalid IS NULL OR t.TerminalId = solranex_TransactionSearchByDate.terminalid)
      AND (solranex_TransactionSearchByDate.bankid IS NULL OR t.MerchantRefId IN
           (SELECT m.MerchantRefId FROM Merchant m WHERE m.BankId = solranex_TransactionSearchByDate.bankid))
    ORDER BY t.Date DESC, t.ID DESC
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

-- The transaction a terminal sends the signature of: its STAN in the batch of the merchant on the terminal, with the
-- authorization code and RRN when given.
CREATE OR REPLACE FUNCTION solranex_TransactionSelectForUpdateSignature(stan varchar DEFAULT NULL, merchantid numeric DEFAULT NULL,
    terminalid numeric DEFAULT NULL, batchno int DEFAULT NULL, authcode varchar DEFAULT NULL, rrn numeric DEFAULT NULL)
RETURNS SETOF Transactions AS $$
    SELECT * FROM Transactions t
    WHERE t.STAN = solranex_TransactionSelectForUpdateSignature.stan
      AND t.MerchantId = solranex_TransactionSelectForUpdateSignature.merchantid
      AND t.TerminalId = solranex_TransactionSelectForUpdateSignature.terminalid
      AND t.BatchNo = solranex_TransactionSelectForUpdateSignature.batchno
      AND (nullif(solranex_TransactionSelectForUpdateSignature.authcode, '') IS NULL
           OR t.AuthCode = solranex_TransactionSelectForUpdateSignature.authcode)
      AND (coalesce(solranex_TransactionSelectForUpdateSignature.rrn, 0) = 0 OR t.RRN = solranex_TransactionSelectForUpdateSignature.rrn)
    ORDER BY t.ID DESC LIMIT 1
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TransactionInsert(encryptedtrach2 varchar DEFAULT NULL, date timestamp DEFAULT NULL, amount numeric DEFAULT NULL,
    cvv2 smallint DEFAULT NULL, acquirerid int DEFAULT NULL, merchantname varchar DEFAULT NULL,
    mobile varchar DEFAULT NULL, cardno varchar DEFAULT NULL, email varchar DEFAULT NULL,
    signature bytea DEFAULT NULL, posconditioncode varchar DEFAULT NULL, batchno int DEFAULT NULL,
    isofflinepinvalid boolean DEFAULT NULL, isonlinepinvalid boolean DEFAULT NULL, iso varchar DEFAULT NULL,
    merchantrefid int DEFAULT NULL, responsecode int DEFAULT NULL, authcode varchar DEFAULT NULL,
    rrn numeric DEFAULT NULL, hostdate timestamp DEFAULT NULL, terminalid numeric DEFAULT NULL,
    terminalnodeid int DEFAULT NULL, currencyid smallint DEFAULT NULL, transactionmethodid int DEFAULT NULL,
    hostrefid int DEFAULT NULL, merchantid numeric DEFAULT NULL, cardholdername varchar DEFAULT NULL,
    applicationid varchar DEFAULT NULL, applicationname varchar DEFAULT NULL, applicationlabel varchar DEFAULT NULL,
    lat double precision DEFAULT NULL, lng double precision DEFAULT NULL, settlementid int DEFAULT NULL,
    stan varchar DEFAULT NULL, urn varchar DEFAULT NULL, externalreceiptno varchar DEFAULT NULL,
    receipttoken varchar DEFAULT NULL, reported int DEFAULT NULL, installcampaign varchar DEFAULT NULL,
    dcctxnid bigint DEFAULT NULL, foreigncurrency varchar DEFAULT NULL, foreignamount varchar DEFAULT NULL,
    exchangerate varchar DEFAULT NULL, terminaltypeid int DEFAULT NULL, isrefunded boolean DEFAULT NULL,
    feeamount numeric DEFAULT NULL, tipamount numeric DEFAULT NULL, orderid varchar DEFAULT NULL,
    invoicenumber varchar DEFAULT NULL, invoicereference1 varchar DEFAULT NULL,
    invoicereference2 varchar DEFAULT NULL, invoicereference3 varchar DEFAULT NULL,
    extrainformation varchar DEFAULT NULL, tahweelschemename varchar DEFAULT NULL, originaltxnid bigint DEFAULT NULL,
    totalamountrefunded numeric DEFAULT NULL, txntypeid int DEFAULT NULL, isrefund boolean DEFAULT NULL,
    aggregatorid int DEFAULT NULL, iscaptured boolean DEFAULT NULL, merchantbranchid bigint DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO Transactions (EncryptedTrach2, Date, Amount, CVV2, AcquirerId, MerchantName, Mobile, CardNo, Email, Signature,
    PosConditionCode, BatchNo, IsOfflinePinValid, IsOnlinePinValid, Iso, MerchantRefId, ResponseCode, AuthCode, RRN,
    HostDate, TerminalId, TerminalNodeId, CurrencyId, TransactionMethodId, HostRefId, MerchantId, CardHolderName,
    ApplicationId, ApplicationName, ApplicationLabel, Lat, Lng, SettlementId, STAN, URN, ExternalReceiptNo,
    ReceiptToken, Reported, InstallCampaign, DCCTxnId, ForeignCurrency, ForeignAmount, ExchangeRate, TerminalTypeId,
    IsRefunded, FeeAmount, TipAmount, OrderId, InvoiceNumber, InvoiceReference1, InvoiceReference2,
    InvoiceReference3, ExtraInformation, TahweelSchemeName, OriginalTxnId, TotalAmountRefunded, TxnTypeId, IsRefund,
    AggregatorId, IsCaptured, MerchantBranchId)
    VALUES (encryptedtrach2, date, amount, cvv2, acquirerid, merchantname, mobile, cardno, email, signature,
    posconditioncode, batchno, isofflinepinvalid, isonlinepinvalid, iso, merchantrefid, responsecode, authcode, rrn,
    hostdate, coalesce(terminalid, 0), terminalnodeid, currencyid, transactionmethodid, hostrefid, merchantid,
    cardholdername, applicationid, applicationname, applicationlabel, lat, lng, settlementid, stan, urn,
    externalreceiptno, receipttoken, coalesce(reported, 0), installcampaign, dcctxnid, foreigncurrency,
    foreignamount, exchangerate, coalesce(terminaltypeid, 0), coalesce(isrefunded, false), feeamount, tipamount,
    orderid, invoicenumber, invoicereference1, invoicereference2, invoicereference3, extrainformation,
    tahweelschemename, originaltxnid, coalesce(totalamountrefunded, 0), coalesce(txntypeid, 0), coalesce(isrefund,
    false), aggregatorid, iscaptured, merchantbranchid)
    RETURNING ID
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TransactionUpdate(id bigint DEFAULT NULL,
    encryptedtrach2 varchar DEFAULT NULL, date timestamp DEFAULT NULL, amount numeric DEFAULT NULL,
    cvv2 smallint DEFAULT NULL, acquirerid int DEFAULT NULL, merchantname varchar DEFAULT NULL,
    mobile varchar DEFAULT NULL, cardno varchar DEFAULT NULL, email varchar DEFAULT NULL,
    signature bytea DEFAULT NULL, posconditioncode varchar DEFAULT NULL, batchno int DEFAULT NULL,
    isofflinepinvalid boolean DEFAULT NULL, isonlinepinvalid boolean DEFAULT NULL, iso varchar DEFAULT NULL,
    merchantrefid int DEFAULT NULL, responsecode int DEFAULT NULL, authcode varchar DEFAULT NULL,
    rrn numeric DEFAULT NULL, hostdate timestamp DEFAULT NULL, terminalid numeric DEFAULT NULL,
    terminalnodeid int DEFAULT NULL, currencyid smallint DEFAULT NULL, transactionmethodid int DEFAULT NULL,
    hostrefid int DEFAULT NULL, merchantid numeric DEFAULT NULL, cardholdername varchar DEFAULT NULL,
    applicationid varchar DEFAULT NULL, applicationname varchar DEFAULT NULL, applicationlabel varchar DEFAULT NULL,
    lat double precision DEFAULT NULL, lng double precision DEFAULT NULL, settlementid int DEFAULT NULL,
    stan varchar DEFAULT NULL, urn varchar DEFAULT NULL, externalreceiptno varchar DEFAULT NULL,
    receipttoken varchar DEFAULT NULL, reported int DEFAULT NULL, installcampaign varchar DEFAULT NULL,
    dcctxnid bigint DEFAULT NULL, foreigncurrency varchar DEFAULT NULL, foreignamount varchar DEFAULT NULL,
    exchangerate varchar DEFAULT NULL, terminaltypeid int DEFAULT NULL, isrefunded boolean DEFAULT NULL,
    feeamount numeric DEFAULT NULL, tipamount numeric DEFAULT NULL, orderid varchar DEFAULT NULL,
    invoicenumber varchar DEFAULT NULL, invoicereference1 varchar DEFAULT NULL,
    invoicereference2 varchar DEFAULT NULL, invoicereference3 varchar DEFAULT NULL,
    extrainformation varchar DEFAULT NULL, tahweelschemename varchar DEFAULT NULL, originaltxnid bigint DEFAULT NULL,
    totalamountrefunded numeric DEFAULT NULL, txntypeid int DEFAULT NULL, isrefund boolean DEFAULT NULL,
    aggregatorid int DEFAULT NULL, iscaptured boolean DEFAULT NULL, merchantbranchid bigint DEFAULT NULL)
RETURNS SETOF bigint AS $$
    UPDATE Transactions t
    SET EncryptedTrach2 = solranex_TransactionUpdate.encryptedtrach2, Date = solranex_TransactionUpdate.date,
        Amount = solranex_TransactionUpdate.amount, CVV2 = solranex_TransactionUpdate.cvv2,
        AcquirerId = solranex_TransactionUpdate.acquirerid, MerchantName = solranex_TransactionUpdate.merchantname,
        Mobile = solranex_TransactionUpdate.mobile, CardNo = solranex_TransactionUpdate.cardno,
        Email = solranex_TransactionUpdate.email, Signature = solranex_TransactionUpdate.signature,
        PosConditionCode = solranex_TransactionUpdate.posconditioncode, BatchNo = solranex_TransactionUpdate.batchno,
        IsOfflinePinValid = solranex_TransactionUpdate.isofflinepinvalid,
        IsOnlinePinValid = solranex_TransactionUpdate.isonlinepinvalid, Iso = solranex_TransactionUpdate.iso,
        MerchantRefId = solranex_TransactionUpdate.merchantrefid,
        ResponseCode = solranex_TransactionUpdate.responsecode, AuthCode = solranex_TransactionUpdate.authcode,
        RRN = solranex_TransactionUpdate.rrn, HostDate = solranex_TransactionUpdate.hostdate,
        TerminalId = coalesce(solranex_TransactionUpdate.terminalid, 0),
        TerminalNodeId = solranex_TransactionUpdate.terminalnodeid,
        CurrencyId = solranex_TransactionUpdate.currencyid,
        TransactionMethodId = solranex_TransactionUpdate.transactionmethodid,
        HostRefId = solranex_TransactionUpdate.hostrefid, MerchantId = solranex_TransactionUpdate.merchantid,
        CardHolderName = solranex_TransactionUpdate.cardholdername,
        ApplicationId = solranex_TransactionUpdate.applicationid,
        ApplicationName = solranex_TransactionUpdate.applicationname,
        ApplicationLabel = solranex_TransactionUpdate.applicationlabel, Lat = solranex_TransactionUpdate.lat,
        Lng = solranex_TransactionUpdate.lng, SettlementId = solranex_TransactionUpdate.settlementid,
        STAN = solranex_TransactionUpdate.stan, URN = solranex_TransactionUpdate.urn,
        ExternalReceiptNo = solranex_TransactionUpdate.externalreceiptno,
        ReceiptToken = solranex_TransactionUpdate.receipttoken,
        Reported = coalesce(solranex_TransactionUpdate.reported, 0),
        InstallCampaign = solranex_TransactionUpdate.installcampaign, DCCTxnId = solranex_TransactionUpdate.dcctxnid,
        ForeignCurrency = solranex_TransactionUpdate.foreigncurrency,
        ForeignAmount = solranex_TransactionUpdate.foreignamount,
        ExchangeRate = solranex_TransactionUpdate.exchangerate,
        TerminalTypeId = coalesce(solranex_TransactionUpdate.terminaltypeid, 0),
        IsRefunded = coalesce(solranex_TransactionUpdate.isrefunded, false),
        FeeAmount = solranex_TransactionUpdate.feeamount, TipAmount = solranex_TransactionUpdate.tipamount,
        OrderId = solranex_TransactionUpdate.orderid, InvoiceNumber = solranex_TransactionUpdate.invoicenumber,
        InvoiceReference1 = solranex_TransactionUpdate.invoicereference1,
        InvoiceReference2 = solranex_TransactionUpdate.invoicereference2,
        InvoiceReference3 = solranex_TransactionUpdate.invoicereference3,
        ExtraInformation = solranex_TransactionUpdate.extrainformation,
        TahweelSchemeName = solranex_TransactionUpdate.tahweelschemename,
        OriginalTxnId = solranex_TransactionUpdate.originaltxnid,
        TotalAmountRefunded = coalesce(solranex_TransactionUpdate.totalamountrefunded, 0),
        TxnTypeId = coalesce(solranex_TransactionUpdate.txntypeid, 0),
        IsRefund = coalesce(solranex_TransactionUpdate.isrefund, false),
        AggregatorId = solranex_TransactionUpdate.aggregatorid, IsCaptured = solranex_TransactionUpdate.iscaptured,
        MerchantBranchId = solranex_TransactionUpdate.merchantbranchid
    WHERE t.ID = solranex_TransactionUpdate.id
    RETURNING t.ID
$$ LANGUAGE sql;

-- issue 17: POS transactions.
CREATE OR REPLACE FUNCTION solranex_TransactionSelect(id bigint DEFAULT NULL)
RETURNS SETOF TransactionDataView AS $$
    SELECT * FROM TransactionDataView t WHERE t.ID = solranex_TransactionSelect.id
$$ LANGUAGE sql;

-- The lookups of CacheManager: the hosts' response codes and the transaction types (IsRefund: it debits the merchant).
CREATE OR REPLACE FUNCTION solranex_TransactionResponseCodeSelect(code int DEFAULT NULL)
RETURNS SETOF TransactionResponseCode AS $$
    SELECT * FROM TransactionResponseCode c
    WHERE solranex_TransactionResponseCodeSelect.code IS NULL OR c.Code = solranex_TransactionResponseCodeSelect.code
    ORDER BY c.Code
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_GetTransactionTypes()
RETURNS SETOF LookupTransactionType AS $$
    SELECT * FROM LookupTransactionType ORDER BY TransactionTypeId
$$ LANGUAGE sql;

-- The movement of a merchant's shadow balance for a transaction. Its AMS balance (the sum of its movements) changes, which
-- leaves an audit row on the merchant's AMSBalance row (opened on first use; its Balance stays NULL: the sum stands).
CREATE OR REPLACE FUNCTION solranex_AMSTransactionInsert(txnid bigint DEFAULT NULL, transactiontypeid int DEFAULT NULL,
    amount numeric DEFAULT NULL, crdrtype numeric DEFAULT NULL, mdrcalcvalue numeric DEFAULT NULL, convfees numeric DEFAULT NULL,
    tips numeric DEFAULT NULL, acqfees numeric DEFAULT NULL, netamount numeric DEFAULT NULL, consumeramount numeric DEFAULT NULL,
    merchantrefid int DEFAULT NULL, issettled boolean DEFAULT false, iswithdrawal boolean DEFAULT false,
    issuspect boolean DEFAULT false, externalreferenceid varchar DEFAULT NULL, createdatetime timestamp DEFAULT NULL,
    updatedatetime timestamp DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO AMSBalance (MerchantRefID) SELECT merchantrefid WHERE merchantrefid IS NOT NULL
        AND NOT EXISTS (SELECT 1 FROM AMSBalance b WHERE b.MerchantRefID = solranex_AMSTransactionInsert.merchantrefid);
    WITH moved AS (INSERT INTO AMSTransactions (TxnId, TransactionTypeId, Amount, CRDRType, MDRCalcValue, ConvFees, Tips, AcqFees, NetAmount,
        ConsumerAmount, MerchantRefID, IsSettled, IsWithdrawal, IsSuspect, ExternalReferenceId, CreateDateTime, UpdateDateTime)
    VALUES (txnid, transactiontypeid, amount, crdrtype, mdrcalcvalue, convfees, tips, acqfees, netamount, consumeramount,
        merchantrefid, coalesce(issettled, false), coalesce(iswithdrawal, false), coalesce(issuspect, false),
        externalreferenceid, coalesce(createdatetime, now()), coalesce(updatedatetime, now()))
    RETURNING Id),
    old AS (SELECT coalesce(sum(a.NetAmount), 0.00) AS Balance FROM AMSTransactions a
            WHERE a.MerchantRefID = solranex_AMSTransactionInsert.merchantrefid),
    audit AS (INSERT INTO AMSBalanceAudit (AMSBalanceId, AuditMessage)
        SELECT min(b.AMSBalanceId), format('Merchant %s: %s of %s (net %s), transaction %s, transaction type %s: AMS balance %s -> %s',
            m.MerchantId, CASE WHEN solranex_AMSTransactionInsert.netamount < 0 THEN 'debit' ELSE 'credit' END,
            abs(solranex_AMSTransactionInsert.amount)::numeric(18, 2), abs(solranex_AMSTransactionInsert.netamount)::numeric(18, 2),
            solranex_AMSTransactionInsert.txnid, solranex_AMSTransactionInsert.transactiontypeid, o.Balance, o.Balance + coalesce(solranex_AMSTransactionInsert.netamount, 0))
        FROM AMSBalance b JOIN Merchant m ON m.MerchantRefId = b.MerchantRefID, old o
        WHERE b.MerchantRefID = solranex_AMSTransactionInsert.merchantrefid GROUP BY m.MerchantId, o.Balance)
    SELECT Id FROM moved
$$ LANGUAGE sql;

-- The MPGS order and transaction of a Cube transaction, which a refund or void of it names.
CREATE OR REPLACE FUNCTION solranex_MPGSTransactionInsert(cubeoriginaltxnid bigint DEFAULT NULL, mpgstxnid varchar DEFAULT NULL,
    orderid varchar DEFAULT NULL, txntype int DEFAULT NULL, authcode varchar DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO MPGSTransaction (CubeOriginalTxnId, MPGSTxnId, OrderId, TxnType, AuthCode)
    VALUES (cubeoriginaltxnid, mpgstxnid, orderid, txntype, authcode)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MPGSTransactionSelectByOriginalTrxnId(id bigint DEFAULT NULL)
RETURNS SETOF MPGSTransaction AS $$
    SELECT * FROM MPGSTransaction t WHERE t.CubeOriginalTxnId = solranex_MPGSTransactionSelectByOriginalTrxnId.id
    ORDER BY t.Id LIMIT 1
$$ LANGUAGE sql;

-- The MADA host's action codes (ISO 8583:1993) and whether each approves.
CREATE OR REPLACE FUNCTION solranex_ActionCodeMadaSelectAll()
RETURNS SETOF ActionCodeMada AS $$
    SELECT * FROM ActionCodeMada ORDER BY ActionCode
$$ LANGUAGE sql;

-- The next number of a BEE bill payment, and the BEE server's number of it.
CREATE OR REPLACE FUNCTION solranex_BEETransactionOrdersIncTrxn()
RETURNS SETOF BEETransactionOrders AS $$
    INSERT INTO BEETransactionOrders DEFAULT VALUES RETURNING *
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_BEETransactionOrdersUpdate(transactionno bigint DEFAULT NULL, beetransactionno varchar DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE BEETransactionOrders o SET BEETransactionNo = solranex_BEETransactionOrdersUpdate.beetransactionno
    WHERE o.TransactionNo = solranex_BEETransactionOrdersUpdate.transactionno
    RETURNING o.TransactionNo
$$ LANGUAGE sql;

-- The mVisa account of the merchant on the terminal (else the merchant's own).
CREATE OR REPLACE FUNCTION solranex_mVisaAccountByMerchantRefIdAndTerminalNodeId(merchantrefid int DEFAULT NULL, terminalnodeid int DEFAULT NULL)
RETURNS SETOF mVisaAccount AS $$
    SELECT * FROM mVisaAccount a
    WHERE a.MerchantRefId = solranex_mVisaAccountByMerchantRefIdAndTerminalNodeId.merchantrefid AND NOT a.IsTemp
      AND (a.TerminalNodeId = solranex_mVisaAccountByMerchantRefIdAndTerminalNodeId.terminalnodeid OR a.TerminalNodeId IS NULL)
    ORDER BY a.TerminalNodeId NULLS LAST, a.Id LIMIT 1
$$ LANGUAGE sql;

-- (issue 23) The dashboards' figures: transactions of a period (approved: response code 0;
-- approvedonly false: the declined ones) of a bank (its merchants; all banks when bankid is NULL or 0), a merchant or a
-- branch, counted and summed by day and by terminal type, merchant or terminal.
CREATE OR REPLACE FUNCTION solranex_TransactionDashboardRows(startdate timestamp, enddate timestamp, approvedonly boolean,
    bankid bigint, merchantrefid int, merchantbranchid int)
RETURNS SETOF Transactions AS $$
    SELECT t.* FROM Transactions t LEFT JOIN Merchant m ON m.MerchantRefId = t.MerchantRefId
    WHERE t.Date BETWEEN $1 AND $2 AND ($3 IS NULL OR (t.ResponseCode = 0) = $3) AND (coalesce($4, 0) = 0 OR m.BankId = $4)
      AND (coalesce($5, 0) = 0 OR t.MerchantRefId = $5) AND (coalesce($6, 0) = 0 OR t.MerchantBranchId = $6)
$$ LANGUAGE sql STABLE;

CREATE OR REPLACE FUNCTION solranex_TransactionDashboard(startdate timestamp DEFAULT NULL, enddate timestamp DEFAULT NULL,
    approvedonly boolean DEFAULT true, bankid bigint DEFAULT NULL, merchantrefid int DEFAULT NULL, merchantbranchid int DEFAULT NULL)
RETURNS TABLE (Date timestamp, TotalCount bigint, TotalAmount numeric) AS $$
    SELECT date_trunc('day', t.Date), count(*), coalesce(sum(t.Amount), 0)
    FROM solranex_TransactionDashboardRows(startdate, enddate, approvedonly, bankid, merchantrefid, merchantbranchid) t
    GROUP BY 1 ORDER BY 1
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TransactionDashboardByTerminalType(startdate timestamp DEFAULT NULL, enddate timestamp DEFAULT NULL,
    approvedonly boolean DEFAULT true, bankid bigint DEFAULT NULL, merchantrefid int DEFAULT NULL, merchantbranchid int DEFAULT NULL)
RETURNS TABLE (Date timestamp, TerminalTypeId int, TotalCount bigint, TotalAmount numeric) AS $$
    SELECT date_trunc('day', t.Date), t.TerminalTypeId, count(*), coalesce(sum(t.Amount), 0)
    FROM solranex_TransactionDashboardRows(startdate, enddate, approvedonly, bankid, merchantrefid, merchantbranchid) t
    GROUP BY 1, 2 ORDER BY 1, 2
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TransactionDashboardByMerchant(startdate timestamp DEFAULT NULL, enddate timestamp DEFAULT NULL,
    approvedonly boolean DEFAULT true, bankid bigint DEFAULT NULL, merchantrefid int DEFAULT NULL, merchantbranchid int DEFAULT NULL)
RETURNS TABLE (Date timestamp, MerchantID bigint, TotalCount bigint, TotalAmount numeric) AS $$
    SELECT date_trunc('day', t.Date), t.MerchantId::bigint, count(*), coalesce(sum(t.Amount), 0)
    FROM solranex_TransactionDashboardRows(startdate, enddate, approvedonly, bankid, merchantrefid, merchantbranchid) t
    WHERE t.MerchantId IS NOT NULL GROUP BY 1, 2 ORDER BY 1, 2
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TransactionDashboardForMerchant(startdate timestamp DEFAULT NULL, enddate timestamp DEFAULT NULL,
    approvedonly boolean DEFAULT true, bankid bigint DEFAULT NULL, merchantrefid int DEFAULT NULL, merchantbranchid int DEFAULT NULL)
RETURNS TABLE (Date timestamp, TotalCount bigint, TotalAmount numeric) AS $$
    SELECT * FROM solranex_TransactionDashboard(startdate, enddate, approvedonly, bankid, merchantrefid, merchantbranchid)
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_TransactionDashboardForMerchantTerminal(startdate timestamp DEFAULT NULL, enddate timestamp DEFAULT NULL,
    approvedonly boolean DEFAULT true, bankid bigint DEFAULT NULL, merchantrefid int DEFAULT NULL, merchantbranchid int DEFAULT NULL)
RETURNS TABLE (Date timestamp, TerminalId bigint, TotalCount bigint, TotalAmount numeric) AS $$
    SELECT date_trunc('day', t.Date), t.TerminalId::bigint, count(*), coalesce(sum(t.Amount), 0)
    FROM solranex_TransactionDashboardRows(startdate, enddate, approvedonly, bankid, merchantrefid, merchantbranchid) t
    GROUP BY 1, 2 ORDER BY 1, 2
$$ LANGUAGE sql;

-- The approved transactions of each terminal of the bank in the period.
CREATE OR REPLACE FUNCTION solranex_TransactionDashboardActiveTerminals(bankid bigint DEFAULT NULL, startdate timestamp DEFAULT NULL,
    enddate timestamp DEFAULT NULL)
RETURNS TABLE (TerminalNodeId bigint, TotalCount bigint, TotalAmount numeric) AS $$
    SELECT t.TerminalNodeId::bigint, count(*), coalesce(sum(t.Amount), 0)
    FROM Transactions t JOIN Terminal n ON n.NodeId = t.TerminalNodeId
    WHERE t.ResponseCode = 0 AND t.Date BETWEEN startdate AND enddate
      AND (coalesce(solranex_TransactionDashboardActiveTerminals.bankid, 0) = 0 OR n.BankId = solranex_TransactionDashboardActiveTerminals.bankid)
    GROUP BY 1
$$ LANGUAGE sql;

-- The bank's transactions of the period (approved, declined, or all when approvedonly is NULL).
CREATE OR REPLACE FUNCTION solranex_TransactionSelectByBankId(bankid bigint DEFAULT NULL, startdate timestamp DEFAULT NULL,
    enddate timestamp DEFAULT NULL, approvedonly boolean DEFAULT NULL)
RETURNS SETOF Transactions AS $$
    SELECT * FROM solranex_TransactionDashboardRows(coalesce(startdate, '-infinity'), coalesce(enddate, 'infinity'),
        approvedonly, bankid, NULL, NULL)
$$ LANGUAGE sql;

-- The transactions of the period with the response code, of a merchant or branch (all when none), for the account summary.
CREATE OR REPLACE FUNCTION solranex_TransactionSearchForDashBoard(startdate timestamp DEFAULT NULL, enddate timestamp DEFAULT NULL,
    responsecode int DEFAULT NULL, merchantrefid int DEFAULT NULL, merchantbranchid int DEFAULT NULL, bankid bigint DEFAULT NULL)
RETURNS TABLE (Id bigint, TxnTypeId int, TransactionMethodId int, Amount numeric, TipAmount numeric, TotalCount int) AS $$
    SELECT t.ID, t.TxnTypeId, coalesce(t.TransactionMethodId, 0), t.Amount, coalesce(t.TipAmount, 0), (count(*) OVER ())::int
    FROM solranex_TransactionDashboardRows(startdate, enddate, NULL, bankid, merchantrefid, merchantbranchid) t
    WHERE solranex_TransactionSearchForDashBoard.responsecode IS NULL OR t.ResponseCode = solranex_TransactionSearchForDashBoard.responsecode
    ORDER BY t.ID
$$ LANGUAGE sql;

-- What an approved transaction leaves through an NPS host: what that host needs to refund or void it later
-- (NPSTransactionDetailsDBHelper; the users' notification: Notification.sql).
CREATE OR REPLACE FUNCTION solranex_NPSTransactionDetailsInsert(transactionid bigint DEFAULT NULL, encryptedcardno varchar DEFAULT NULL,
    capturedate varchar DEFAULT NULL, externalreceipttoken varchar DEFAULT NULL, token3d varchar DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO NPSTransactionDetails (TransactionId, EncryptedCardNo, CaptureDate, ExternalReceiptToken, Token3D)
    VALUES ($1, $2, $3, $4, $5)
    RETURNING Id
$$ LANGUAGE sql;
