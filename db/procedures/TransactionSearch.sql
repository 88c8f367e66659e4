-- Procedures of SOLRANEX.DBHelper.TransactionDBHelper behind the Portal's transactions pages (issue 19), and of
-- RefundTransactionDetailsDBHelper. Amounts are in the minor unit of the transaction's currency.

-- A page of the transactions of the search: of the bank (all banks when 0), of a merchant (the one selected, or the
-- user's own; a parent's or aggregator's sub-merchants), branch and terminal, in the period, with the response code (any
-- when negative), type (any when 0), card number (its last digits), STAN, id, amount and merchant name; newest first,
-- each row carrying the count and the total amount of all matching rows.
CREATE OR REPLACE FUNCTION solranex_TransactionSearch(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    bankid bigint DEFAULT NULL, merchantrefid int DEFAULT NULL, selectedmerchantrefid int DEFAULT NULL,
    parentid int DEFAULT NULL, aggregatorid int DEFAULT NULL, merchantbranchid bigint DEFAULT NULL,
    terminalid numeric DEFAULT NULL, startdate timestamp DEFAULT NULL, enddate timestamp DEFAULT NULL,
    responsecode int DEFAULT NULL, transactiontypeid int DEFAULT NULL, cardnumber varchar DEFAULT NULL,
    stan varchar DEFAULT NULL, transid bigint DEFAULT NULL, minamount numeric DEFAULT NULL, maxamount numeric DEFAULT NULL,
    merchantname varchar DEFAULT NULL, batchnumber int DEFAULT NULL)
RETURNS TABLE (Id bigint, Date timestamp, MerchantId bigint, MerchantName varchar, TerminalId bigint, CardNo varchar,
    STAN varchar, RRN varchar, AuthCode varchar, Currency varchar, Amount numeric, FeeAmount numeric, TipAmount numeric,
    ResponseCode int, TxnTypeId int, IsRefund boolean, TransactionType varchar, TotalCount int, TotalAmount numeric) AS $$
    SELECT t.ID, t.Date, t.MerchantId::bigint, t.MerchantName, t.TerminalId::bigint, t.CardNo, t.STAN, t.RRN::varchar, t.AuthCode, c.Code,
           t.Amount, t.FeeAmount, t.TipAmount, t.ResponseCode, t.TxnTypeId, t.IsRefund, lt.TransactionTypeName,
           (count(*) OVER ())::int, coalesce(sum(t.Amount) OVER (), 0)
    FROM Transactions t
    LEFT JOIN Merchant m ON m.MerchantRefId = t.MerchantRefId
    LEFT JOIN Currency c ON c.NumericCode = t.CurrencyId
    LEFT JOIN LookupTransactionType lt ON lt.TransactionTypeId = t.TxnTypeId
    WHERE (coalesce(solranex_TransactionSearch.bankid, 0) = 0 OR m.BankId = solranex_TransactionSearch.bankid)
      AND (solranex_TransactionSearch.selectedmerchantrefid IS NULL OR t.MerchantRefId = solranex_TransactionSearch.selectedmerchantrefid)
      AND (solranex_TransactionSearch.merchantrefid IS NULL OR t.MerchantRefId = solranex_TransactionSearch.merchantrefid
           OR m.MerchantParentId = solranex_TransactionSearch.parentid)
      AND (coalesce(solranex_TransactionSearch.aggregatorid, 0) = 0 OR t.AggregatorId = solranex_TransactionSearch.aggregatorid)
      AND (solranex_TransactionSearch.merchantbranchid IS NULL OR t.MerchantBranchId = solranex_TransactionSearch.merchantbranchid)
      AND (solranex_TransactionSearch.terminalid IS NULL OR t.TerminalId = solranex_TransactionSearch.terminalid)
      AND (solranex_TransactionSearch.startdate IS NULL OR t.Date >= solranex_TransactionSearch.startdate)
      AND (solranex_TransactionSearch.enddate IS NULL OR t.Date <= solranex_TransactionSearch.enddate)
      AND (coalesce(solranex_TransactionSearch.responsecode, -1) < 0 OR t.ResponseCode = solranex_TransactionSearch.responsecode)
      AND (coalesce(solranex_TransactionSearch.transactiontypeid, 0) = 0 OR t.TxnTypeId = solranex_TransactionSearch.transactiontypeid)
      AND (nullif(solranex_TransactionSearch.cardnumber, '') IS NULL
           OR right(t.CardNo, 4) = right(solranex_TransactionSearch.cardnumber, 4))
      AND (nullif(solranex_TransactionSearch.stan, '') IS NULL OR ltrim(t.STAN, '0') = ltrim(solranex_TransactionSearch.stan, '0'))
      AND (coalesce(solranex_TransactionSearch.transid, 0) = 0 OR t.ID = solranex_TransactionSearch.transid)
      AND (solranex_TransactionSearch.minamount IS NULL OR t.Amount >= solranex_TransactionSearch.minamount)
      AND (solranex_TransactionSearch.maxamount IS NULL OR t.Amount <= solranex_TransactionSearch.maxamount)
      AND (nullif(solranex_TransactionSearch.merchantname, '') IS NULL
           OR t.MerchantName ILIKE '%' || solranex_TransactionSearch.merchantname || '%')
      AND (coalesce(solranex_TransactionSearch.batchnumber, 0) = 0 OR t.BatchNo = solranex_TransactionSearch.batchnumber)
    ORDER BY t.ID DESC
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;

-- What the details page and the receipt show beside the transaction: its bank, merchant, branch, host (and the host's
-- message format), terminal type, response and type.
CREATE OR REPLACE FUNCTION solranex_TransactionDetailsSelect(id bigint DEFAULT NULL)
RETURNS TABLE (BankId bigint, BankName varchar, MerchantName varchar, MerchantBranchId bigint, BranchName varchar,
    HostName varchar, TransactionMessageFormat int, TerminalTypeName varchar, TransactionResponseCode varchar,
    TransactionTypeName varchar) AS $$
    SELECT m.BankId, b.Name, m.MerchantName, t.MerchantBranchId, NULL::varchar, h.HostName,
           coalesce(h.CommunicationMessageFormatId, 0), ty.TypeName, rc.Description, lt.TransactionTypeName
    FROM Transactions t
    LEFT JOIN Merchant m ON m.MerchantRefId = t.MerchantRefId
    LEFT JOIN Bank b ON b.Id = m.BankId
    LEFT JOIN Host h ON h.HostRefId = t.HostRefId
    LEFT JOIN Terminal te ON te.NodeId = t.TerminalNodeId
    LEFT JOIN TerminalType ty ON ty.Id = te.TerminalTypeId
    LEFT JOIN TransactionResponseCode rc ON rc.Code = t.ResponseCode
    LEFT JOIN LookupTransactionType lt ON lt.TransactionTypeId = t.TxnTypeId
    WHERE t.ID = solranex_TransactionDetailsSelect.id
$$ LANGUAGE sql;

-- A transaction as its receipt prints it: the merchant's name and address, the bank's logo, the terminal's name.
CREATE OR REPLACE FUNCTION solranex_TransactionReceiptSelect(id bigint DEFAULT NULL)
RETURNS TABLE (Id bigint, BankId bigint, MerchantRefId int, MerchantBranchId bigint, TerminalNodeId int, TxnTypeId int,
    TransactionType varchar, TransactionChannel int, MerchantName varchar, MerchantAddress varchar, MerchantCity varchar,
    MerchantId bigint, MonoLogo bytea, TerminalName varchar, TerminalId bigint, BatchNo int, ReceiptNo varchar,
    RRN varchar, MerchRefTxn varchar, ResponseCode int, AuthCode varchar, CardNo varchar, CardHolderName varchar,
    Currency varchar, Amount numeric, FeeAmount numeric, TipAmount numeric, Date timestamp, IsOnlinePinValid boolean,
    IsOfflinePinValid boolean, Signature bytea, ExtraInformation varchar, InstallCampaign varchar) AS $$
    SELECT t.ID, m.BankId, t.MerchantRefId, t.MerchantBranchId, t.TerminalNodeId, t.TxnTypeId, lt.TransactionTypeName,
           coalesce(lt.TransactionChannel, 0), coalesce(m.MerchantName, t.MerchantName), m.Address1, m.Address2, t.MerchantId::bigint,
           b.MonoLogo, te.Name, t.TerminalId::bigint, t.BatchNo, t.ExternalReceiptNo, t.RRN::varchar, t.STAN, t.ResponseCode,
           t.AuthCode, t.CardNo, t.CardHolderName, c.Code, t.Amount, t.FeeAmount, t.TipAmount, t.Date, t.IsOnlinePinValid,
           t.IsOfflinePinValid, t.Signature, t.ExtraInformation, t.InstallCampaign
    FROM Transactions t
    LEFT JOIN Merchant m ON m.MerchantRefId = t.MerchantRefId
    LEFT JOIN Bank b ON b.Id = m.BankId
    LEFT JOIN Terminal te ON te.NodeId = t.TerminalNodeId
    LEFT JOIN Currency c ON c.NumericCode = t.CurrencyId
    LEFT JOIN LookupTransactionType lt ON lt.TransactionTypeId = t.TxnTypeId
    WHERE t.ID = solranex_TransactionReceiptSelect.id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_RefundTransactionDetailsInsert(refundreason varchar DEFAULT NULL,
    refundsource int DEFAULT NULL, refundusercreatorid int DEFAULT NULL, originaltxnid bigint DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO RefundTransactionDetails (RefundReason, RefundSource, RefundUserCreatorId, OriginalTxnId)
    VALUES (refundreason, coalesce(refundsource, 0), refundusercreatorid, originaltxnid)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_RefundTransactionDetailsUpdate(id bigint DEFAULT NULL, refundreason varchar DEFAULT NULL,
    refundsource int DEFAULT NULL, refundusercreatorid int DEFAULT NULL, originaltxnid bigint DEFAULT NULL)
RETURNS bigint AS $$
    UPDATE RefundTransactionDetails d SET RefundReason = solranex_RefundTransactionDetailsUpdate.refundreason,
        RefundSource = coalesce(solranex_RefundTransactionDetailsUpdate.refundsource, 0),
        RefundUserCreatorId = solranex_RefundTransactionDetailsUpdate.refundusercreatorid, OriginalTxnId = solranex_RefundTransactionDetailsUpdate.originaltxnid
    WHERE d.Id = solranex_RefundTransactionDetailsUpdate.id
    RETURNING d.Id
$$ LANGUAGE sql;

-- The last refund of the transaction: why and by whom it was made.
CREATE OR REPLACE FUNCTION solranex_RefundTransactionDetailsByTransactionId(transactionid bigint DEFAULT NULL)
RETURNS SETOF RefundTransactionDetails AS $$
    SELECT * FROM RefundTransactionDetails d WHERE d.OriginalTxnId = solranex_RefundTransactionDetailsByTransactionId.transactionid
    ORDER BY d.Id DESC LIMIT 1
$$ LANGUAGE sql;

-- (MomoPayTransferAfterDeliveryStatusDbHelper) A page of the transfers to merchants after delivery of the bank's MoMo
-- payments (all banks when 0) made in the period, of the payment's URN and payer mobile number; newest first, each row
-- carrying the count of all matching rows.
CREATE OR REPLACE FUNCTION solranex_MomoPayTransferAfterDeliverySearch(displaylength int DEFAULT 10,
    displaystart int DEFAULT 0, bankid bigint DEFAULT NULL, startdate timestamp DEFAULT NULL,
    enddate timestamp DEFAULT NULL, urn varchar DEFAULT NULL, mobilenumber varchar DEFAULT NULL)
RETURNS TABLE (Id bigint, TransactionId bigint, TransferDateTime timestamp, Status int, CurrencyId int, MerchantRefId bigint,
    BankId bigint, IsSettled boolean, NetAmount bigint, RefundAmount bigint, SettelmentDateTime timestamp,
    SettlementTransactionId bigint, URN varchar, MobileNumber varchar, TotalCount int) AS $$
    SELECT s.Id, s.TransactionId, coalesce(s.TransferDateTime, t.Date), s.Status, s.CurrencyId, s.MerchantRefId, s.BankId, s.IsSettled,
           s.NetAmount, s.RefundAmount, s.SettelmentDateTime, s.SettlementTransactionId, t.URN, t.Mobile,
           (count(*) OVER ())::int
    FROM MomoPayTransferAfterDeliveryStatus s
    LEFT JOIN Transactions t ON t.ID = s.TransactionId
    WHERE (coalesce(solranex_MomoPayTransferAfterDeliverySearch.bankid, 0) = 0 OR s.BankId = solranex_MomoPayTransferAfterDeliverySearch.bankid)
      AND (solranex_MomoPayTransferAfterDeliverySearch.startdate IS NULL
           OR coalesce(t.Date, s.TransferDateTime) >= solranex_MomoPayTransferAfterDeliverySearch.startdate)
      AND (solranex_MomoPayTransferAfterDeliverySearch.enddate IS NULL
           OR coalesce(t.Date, s.TransferDateTime) <= solranex_MomoPayTransferAfterDeliverySearch.enddate)
      AND (nullif(solranex_MomoPayTransferAfterDeliverySearch.urn, '') IS NULL OR t.URN = solranex_MomoPayTransferAfterDeliverySearch.urn)
      AND (nullif(solranex_MomoPayTransferAfterDeliverySearch.mobilenumber, '') IS NULL
           OR t.Mobile LIKE '%' || solranex_MomoPayTransferAfterDeliverySearch.mobilenumber || '%')
    ORDER BY s.Id DESC
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;
