-- Procedures of the MoMo Pay DB helpers: MomoPayAccountDbHelper, MomoPayCallBackRequestDBHelper,
-- MomoPayTransferAfterDeliveryStatusDbHelper (a paid order's share held for a merchant until it is transferred),
-- MomoPaySettelmentAfterDeliveryDbHelper (the shares of a master transaction: merchant, commission, ...),
-- MomoPayRefundTxnDetailsDbHelper and MomoPayHoldRefundRequestDbHelper. (PostgreSQL keeps the first 63 characters of the
-- longer names, and says so: the notices are silenced.)
SET client_min_messages = warning;

CREATE OR REPLACE FUNCTION solranex_MomoPayAccountSelect(id bigint DEFAULT NULL)
RETURNS SETOF MomoPayAccount AS $$
    SELECT * FROM MomoPayAccount a WHERE a.Id = solranex_MomoPayAccountSelect.id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MomoPayCallBackRequestInsert(idguid uuid DEFAULT NULL, callbacktype bigint DEFAULT NULL,
    callbackstatus bigint DEFAULT NULL, merchantrefid int DEFAULT NULL, terminalnodeid bigint DEFAULT NULL,
    mobilenumber varchar DEFAULT NULL, transactionid bigint DEFAULT NULL, mastertransactionid bigint DEFAULT NULL,
    hostrefid int DEFAULT NULL, transactionamount bigint DEFAULT NULL, transactiondeliveryamount bigint DEFAULT NULL,
    transactionlogisticfees bigint DEFAULT NULL, transactioncommissionamount bigint DEFAULT NULL,
    transactiondiscountamount bigint DEFAULT NULL, merchantbalance bigint DEFAULT NULL, merchantdebt bigint DEFAULT NULL,
    merchantreference varchar DEFAULT NULL, momopayapiuser varchar DEFAULT NULL, momopayapipassword varchar DEFAULT NULL,
    requeststr text DEFAULT NULL, responsestr text DEFAULT NULL, isprocessing boolean DEFAULT NULL,
    createdatetime timestamp DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO MomoPayCallBackRequest (IdGuid, CallBackType, CallBackStatus, MerchantRefId, TerminalNodeId, MobileNumber,
        TransactionId, MasterTransactionId, HostRefId, TransactionAmount, TransactionDeliveryAmount, TransactionLogisticFees,
        TransactionCommissionAmount, TransactionDiscountAmount, MerchantBalance, MerchantDebt, MerchantReference,
        MomoPayApiUser, MomoPayApiPassword, RequestStr, ResponseStr, IsProcessing, CreateDateTime)
    VALUES (idguid, callbacktype, callbackstatus, merchantrefid, terminalnodeid, mobilenumber, transactionid,
        mastertransactionid, hostrefid, coalesce(transactionamount, 0), transactiondeliveryamount, transactionlogisticfees,
        transactioncommissionamount, transactiondiscountamount, coalesce(merchantbalance, 0), coalesce(merchantdebt, 0),
        merchantreference, momopayapiuser, momopayapipassword, requeststr, responsestr, coalesce(isprocessing, false),
        coalesce(createdatetime, now()))
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MomoPayCallBackRequestUpdate(id bigint DEFAULT NULL, callbacktype bigint DEFAULT NULL,
    callbackstatus bigint DEFAULT NULL, transactionid bigint DEFAULT NULL, mastertransactionid bigint DEFAULT NULL,
    transactionamount bigint DEFAULT NULL, merchantbalance bigint DEFAULT NULL, merchantdebt bigint DEFAULT NULL,
    requeststr text DEFAULT NULL, responsestr text DEFAULT NULL, isprocessing boolean DEFAULT NULL,
    updatedatetime timestamp DEFAULT NULL)
RETURNS void AS $$
#variable_conflict use_variable
BEGIN
    UPDATE MomoPayCallBackRequest c SET CallBackType = callbacktype, CallBackStatus = callbackstatus,
            TransactionId = transactionid, MasterTransactionId = mastertransactionid,
            TransactionAmount = coalesce(transactionamount, 0), MerchantBalance = coalesce(merchantbalance, 0),
            MerchantDebt = coalesce(merchantdebt, 0), RequestStr = requeststr, ResponseStr = responsestr,
            IsProcessing = coalesce(isprocessing, false), UpdateDateTime = coalesce(updatedatetime, now())
        WHERE c.Id = solranex_MomoPayCallBackRequestUpdate.id;
END
$$ LANGUAGE plpgsql;

CREATE OR REPLACE FUNCTION solranex_MomoPayCallBackRequestSelectByIdGuid(idguid uuid DEFAULT NULL)
RETURNS SETOF MomoPayCallBackRequest AS $$
    SELECT * FROM MomoPayCallBackRequest c WHERE c.IdGuid = solranex_MomoPayCallBackRequestSelectByIdGuid.idguid
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MomoPayCallBackRequestSelectByMerchantRefId(merchantrefid bigint DEFAULT NULL,
    callbacktype int DEFAULT NULL, callbackstatus int DEFAULT NULL)
RETURNS SETOF MomoPayCallBackRequest AS $$
    SELECT * FROM MomoPayCallBackRequest c
    WHERE c.MerchantRefId = solranex_MomoPayCallBackRequestSelectByMerchantRefId.merchantrefid
      AND (solranex_MomoPayCallBackRequestSelectByMerchantRefId.callbacktype IS NULL
           OR c.CallBackType = solranex_MomoPayCallBackRequestSelectByMerchantRefId.callbacktype)
      AND (solranex_MomoPayCallBackRequestSelectByMerchantRefId.callbackstatus IS NULL
           OR c.CallBackStatus = solranex_MomoPayCallBackRequestSelectByMerchantRefId.callbackstatus)
    ORDER BY c.Id
$$ LANGUAGE sql;

-- The requests still waiting for their result (MomoPayCallBackStatus Pending or Processing).
CREATE OR REPLACE FUNCTION solranex_MomoPayCallBackRequestSelectPending()
RETURNS SETOF MomoPayCallBackRequest AS $$
    SELECT * FROM MomoPayCallBackRequest c WHERE c.CallBackStatus IN (1, 5) ORDER BY c.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MomoPayTransferAfterDeliveryStatusInsert(transactionid bigint DEFAULT NULL,
    transferdatetime timestamp DEFAULT NULL, status int DEFAULT NULL, callbackrequesturl varchar DEFAULT NULL,
    currencyid int DEFAULT NULL, merchantrefid bigint DEFAULT NULL, bankid bigint DEFAULT NULL, issettled boolean DEFAULT NULL,
    netamount bigint DEFAULT NULL, refundamount bigint DEFAULT NULL, refunddeliveryamount bigint DEFAULT NULL,
    settelmentdatetime timestamp DEFAULT NULL, holdreason int DEFAULT NULL, settlementtransactionid bigint DEFAULT NULL,
    holdrequestrefid uuid DEFAULT NULL, refundedlogisticfees bigint DEFAULT NULL, retryid int DEFAULT NULL,
    source int DEFAULT NULL, refundedcommissionamount bigint DEFAULT NULL, refundeddiscountamount bigint DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO MomoPayTransferAfterDeliveryStatus (TransactionId, TransferDateTime, Status, CallBackRequestURL, CurrencyId,
        MerchantRefId, BankId, IsSettled, NetAmount, RefundAmount, RefundDeliveryAmount, SettelmentDateTime, HoldReason,
        SettlementTransactionId, HoldRequestRefId, RefundedLogisticFees, RetryId, Source, RefundedCommissionAmount,
        RefundedDiscountAmount)
    VALUES (transactionid, transferdatetime, coalesce(status, 0), callbackrequesturl, currencyid, merchantrefid, bankid,
        coalesce(issettled, false), coalesce(netamount, 0), coalesce(refundamount, 0), coalesce(refunddeliveryamount, 0),
        settelmentdatetime, holdreason, settlementtransactionid, holdrequestrefid, coalesce(refundedlogisticfees, 0),
        retryid, source, coalesce(refundedcommissionamount, 0), coalesce(refundeddiscountamount, 0))
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MomoPayTransferAfterDeliveryStatusUpdate(id bigint DEFAULT NULL,
    transactionid bigint DEFAULT NULL, transferdatetime timestamp DEFAULT NULL, status int DEFAULT NULL,
    callbackrequesturl varchar DEFAULT NULL, currencyid int DEFAULT NULL, merchantrefid bigint DEFAULT NULL,
    bankid bigint DEFAULT NULL, issettled boolean DEFAULT NULL, netamount bigint DEFAULT NULL, refundamount bigint DEFAULT NULL,
    refunddeliveryamount bigint DEFAULT NULL, settelmentdatetime timestamp DEFAULT NULL, holdreason int DEFAULT NULL,
    settlementtransactionid bigint DEFAULT NULL, holdrequestrefid uuid DEFAULT NULL, refundedlogisticfees bigint DEFAULT NULL,
    retryid int DEFAULT NULL, source int DEFAULT NULL, refundedcommissionamount bigint DEFAULT NULL,
    refundeddiscountamount bigint DEFAULT NULL)
RETURNS bigint AS $$
#variable_conflict use_variable
BEGIN
    UPDATE MomoPayTransferAfterDeliveryStatus s SET TransactionId = transactionid, TransferDateTime = transferdatetime,
            Status = coalesce(status, 0), CallBackRequestURL = callbackrequesturl, CurrencyId = currencyid,
            MerchantRefId = merchantrefid, BankId = bankid, IsSettled = coalesce(issettled, false),
            NetAmount = coalesce(netamount, 0), RefundAmount = coalesce(refundamount, 0),
            RefundDeliveryAmount = coalesce(refunddeliveryamount, 0),
            SettelmentDateTime = settelmentdatetime,
            HoldReason = holdreason, SettlementTransactionId = settlementtransactionid, HoldRequestRefId = holdrequestrefid,
            RefundedLogisticFees = coalesce(refundedlogisticfees, 0), RetryId = retryid, Source = source,
            RefundedCommissionAmount = coalesce(refundedcommissionamount, 0),
            RefundedDiscountAmount = coalesce(refundeddiscountamount, 0)
        WHERE s.Id = solranex_MomoPayTransferAfterDeliveryStatusUpdate.id;
    RETURN id;
END
$$ LANGUAGE plpgsql;

CREATE OR REPLACE FUNCTION solranex_MomoPayTransferAfterDeliveryStatusGetByTransactionId(transactionid bigint DEFAULT NULL)
RETURNS SETOF MomoPayTransferAfterDeliveryStatus AS $$
    SELECT * FROM MomoPayTransferAfterDeliveryStatus s
    WHERE s.TransactionId = solranex_MomoPayTransferAfterDeliveryStatusGetByTransactionId.transactionid ORDER BY s.Id LIMIT 1
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MomoPayTransferAfterDeliveryStatusGetById(id bigint DEFAULT NULL)
RETURNS SETOF MomoPayTransferAfterDeliveryStatus AS $$
    SELECT * FROM MomoPayTransferAfterDeliveryStatus s WHERE s.Id = solranex_MomoPayTransferAfterDeliveryStatusGetById.id
$$ LANGUAGE sql;

-- The shares still held for merchants: created, not settled, not yet in a transfer (no hold reason) and not refunded in
-- full. A share refunded in part is held for what is left of it: its NetAmount less its RefundAmount, with nothing more
-- to take off (RefundAmount 0), so that the share saved back (held for a transfer, released) is not reduced twice.
CREATE OR REPLACE FUNCTION solranex_MomoPayTransferAfterDeliveryStatusInitialNonSettledRequests()
RETURNS SETOF MomoPayTransferAfterDeliveryStatus AS $$
    SELECT s.Id, s.TransactionId, s.TransferDateTime, s.Status, s.CallBackRequestURL, s.CurrencyId, s.MerchantRefId, s.BankId,
        s.IsSettled, s.NetAmount - s.RefundAmount, 0::bigint, s.RefundDeliveryAmount, s.SettelmentDateTime, s.HoldReason,
        s.SettlementTransactionId, s.HoldRequestRefId, s.RefundedLogisticFees, s.RetryId, s.Source, s.RefundedCommissionAmount,
        s.RefundedDiscountAmount
    FROM MomoPayTransferAfterDeliveryStatus s
    WHERE s.Status = 1 AND NOT s.IsSettled AND s.HoldReason IS NULL AND s.RefundAmount < s.NetAmount ORDER BY s.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MomoPayGetMerchantInitialNotSettleTransactions(merchantrefid bigint DEFAULT NULL)
RETURNS SETOF MomoPayTransferAfterDeliveryStatus AS $$
    SELECT * FROM solranex_MomoPayTransferAfterDeliveryStatusInitialNonSettledRequests() s
    WHERE s.MerchantRefId = solranex_MomoPayGetMerchantInitialNotSettleTransactions.merchantrefid
$$ LANGUAGE sql;

-- A merchant's transfer requests still to settle (issettled NULL: not settled), of a hold reference and reason when given:
-- those that the transfer or the merchant's request to pay that ended settles.
CREATE OR REPLACE FUNCTION solranex_MomoPayGetTransferRequets(merchantrefid bigint DEFAULT NULL, issettled boolean DEFAULT NULL,
    holdrequestrefid uuid DEFAULT NULL, holdreason int DEFAULT NULL)
RETURNS SETOF MomoPayTransferAfterDeliveryStatus AS $$
    SELECT * FROM MomoPayTransferAfterDeliveryStatus s
    WHERE s.MerchantRefId = solranex_MomoPayGetTransferRequets.merchantrefid
      AND s.IsSettled = coalesce(solranex_MomoPayGetTransferRequets.issettled, false)
      AND (solranex_MomoPayGetTransferRequets.holdrequestrefid IS NULL
           OR s.HoldRequestRefId = solranex_MomoPayGetTransferRequets.holdrequestrefid)
      AND (solranex_MomoPayGetTransferRequets.holdreason IS NULL OR s.HoldReason = solranex_MomoPayGetTransferRequets.holdreason)
    ORDER BY s.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MomoPaySettelmentAfterDeliveryInsert(originalid bigint DEFAULT NULL,
    transactionid bigint DEFAULT NULL, mastertransactionid bigint DEFAULT NULL, amount bigint DEFAULT NULL,
    deliveryamount bigint DEFAULT NULL, issettled boolean DEFAULT NULL, isrefund boolean DEFAULT NULL,
    merchantrefid int DEFAULT NULL, terminalnodeid bigint DEFAULT NULL, deliveryoriginalid bigint DEFAULT NULL,
    commissionoriginalid bigint DEFAULT NULL, commissionamount bigint DEFAULT NULL, logisticfeesoriginalid bigint DEFAULT NULL,
    logisticfeesamount bigint DEFAULT NULL, discountoriginalid bigint DEFAULT NULL, discountamount bigint DEFAULT NULL,
    source int DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO MomoPaySettelmentAfterDelivery (OriginalId, TransactionId, MasterTransactionId, Amount, DeliveryAmount,
        IsSettled, IsRefund, MerchantRefId, TerminalNodeId, DeliveryOriginalId, CommissionOriginalId, CommissionAmount,
        LogisticFeesOriginalId, LogisticFeesAmount, DiscountOriginalId, DiscountAmount, Source)
    VALUES (originalid, transactionid, mastertransactionid, coalesce(amount, 0), coalesce(deliveryamount, 0),
        coalesce(issettled, false), coalesce(isrefund, false), merchantrefid, coalesce(terminalnodeid, 0),
        deliveryoriginalid, commissionoriginalid, coalesce(commissionamount, 0), logisticfeesoriginalid, logisticfeesamount,
        discountoriginalid, discountamount, source)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MomoPaySettelmentAfterDeliveryUpdate(id bigint DEFAULT NULL, originalid bigint DEFAULT NULL,
    transactionid bigint DEFAULT NULL, mastertransactionid bigint DEFAULT NULL, amount bigint DEFAULT NULL,
    deliveryamount bigint DEFAULT NULL, issettled boolean DEFAULT NULL, isrefund boolean DEFAULT NULL,
    merchantrefid int DEFAULT NULL, terminalnodeid bigint DEFAULT NULL, deliveryoriginalid bigint DEFAULT NULL,
    commissionoriginalid bigint DEFAULT NULL, commissionamount bigint DEFAULT NULL, logisticfeesoriginalid bigint DEFAULT NULL,
    logisticfeesamount bigint DEFAULT NULL, discountoriginalid bigint DEFAULT NULL, discountamount bigint DEFAULT NULL,
    source int DEFAULT NULL)
RETURNS bigint AS $$
#variable_conflict use_variable
BEGIN
    UPDATE MomoPaySettelmentAfterDelivery s SET OriginalId = originalid, TransactionId = transactionid,
            MasterTransactionId = mastertransactionid, Amount = coalesce(amount, 0), DeliveryAmount = coalesce(deliveryamount, 0),
            IsSettled = coalesce(issettled, false), IsRefund = coalesce(isrefund, false), MerchantRefId = merchantrefid,
            TerminalNodeId = coalesce(terminalnodeid, 0), DeliveryOriginalId = deliveryoriginalid,
            CommissionOriginalId = commissionoriginalid, CommissionAmount = coalesce(commissionamount, 0),
            LogisticFeesOriginalId = logisticfeesoriginalid, LogisticFeesAmount = logisticfeesamount,
            DiscountOriginalId = discountoriginalid, DiscountAmount = discountamount, Source = source
        WHERE s.Id = solranex_MomoPaySettelmentAfterDeliveryUpdate.id;
    RETURN id;
END
$$ LANGUAGE plpgsql;

-- The share of a transaction (of a merchant when given) that is not a refund.
CREATE OR REPLACE FUNCTION solranex_GetMomoPaySettelmentAfterDeliveryByTxnIdAndMerchantRefId(transactionid bigint DEFAULT NULL,
    merchantrefid bigint DEFAULT NULL)
RETURNS SETOF MomoPaySettelmentAfterDelivery AS $$
    SELECT * FROM MomoPaySettelmentAfterDelivery s
    WHERE s.TransactionId = solranex_GetMomoPaySettelmentAfterDeliveryByTxnIdAndMerchantRefId.transactionid AND NOT s.IsRefund
      AND (solranex_GetMomoPaySettelmentAfterDeliveryByTxnIdAndMerchantRefId.merchantrefid IS NULL
           OR s.MerchantRefId = solranex_GetMomoPaySettelmentAfterDeliveryByTxnIdAndMerchantRefId.merchantrefid)
    ORDER BY s.Id LIMIT 1
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_GetMomoPaySettelmentAfterDeliveryById(id bigint DEFAULT NULL)
RETURNS SETOF MomoPaySettelmentAfterDelivery AS $$
    SELECT * FROM MomoPaySettelmentAfterDelivery s WHERE s.Id = solranex_GetMomoPaySettelmentAfterDeliveryById.id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MomoPayGetAllMasterTransactionSubMerchantsData(mastertransactionid bigint DEFAULT NULL)
RETURNS SETOF MomoPaySettelmentAfterDelivery AS $$
    SELECT * FROM MomoPaySettelmentAfterDelivery s
    WHERE s.MasterTransactionId = solranex_MomoPayGetAllMasterTransactionSubMerchantsData.mastertransactionid ORDER BY s.Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MomoPayRefundTxnDetailsInsert(stage int DEFAULT NULL, status int DEFAULT NULL,
    reason text DEFAULT NULL, merchantrefid bigint DEFAULT NULL, terminalnodeid bigint DEFAULT NULL,
    transactionid bigint DEFAULT NULL, mastertransactionid bigint DEFAULT NULL, datetime timestamp DEFAULT NULL,
    transactionamount bigint DEFAULT NULL, transactiondeliveryamount bigint DEFAULT NULL,
    transactionlogisticfees bigint DEFAULT NULL, transactioncommissionamount bigint DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO MomoPayRefundTxnDetails (Stage, Status, Reason, MerchantRefId, TerminalNodeId, TransactionId,
        MasterTransactionId, DateTime, TransactionAmount, TransactionDeliveryAmount, TransactionLogisticFees,
        TransactionCommissionAmount)
    VALUES (stage, status, reason, coalesce(merchantrefid, 0), coalesce(terminalnodeid, 0), transactionid,
        mastertransactionid, coalesce(datetime, now()), coalesce(transactionamount, 0), transactiondeliveryamount,
        transactionlogisticfees, transactioncommissionamount)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MomoPayGetHoldRefundByMerchantRefId(merchantrefid bigint DEFAULT NULL, status int DEFAULT NULL)
RETURNS SETOF MomoPayHoldRefundRequest AS $$
    SELECT * FROM MomoPayHoldRefundRequest r
    WHERE r.MerchantRefID = solranex_MomoPayGetHoldRefundByMerchantRefId.merchantrefid
      AND (solranex_MomoPayGetHoldRefundByMerchantRefId.status IS NULL OR r.Status = solranex_MomoPayGetHoldRefundByMerchantRefId.status)
    ORDER BY r.Id
$$ LANGUAGE sql;

-- A refund of a share already transferred to the merchant: the merchant's debt, settled at its next transfer.
CREATE OR REPLACE FUNCTION solranex_MomoPayHoldRefundRequestInsert(merchantrefid bigint DEFAULT NULL,
    terminalnodeid bigint DEFAULT NULL, mastertransactionid bigint DEFAULT NULL, refundtransactionamount bigint DEFAULT NULL,
    transactionid bigint DEFAULT NULL, status int DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO MomoPayHoldRefundRequest (MerchantRefID, TerminalNodeId, MasterTransactionId, RefundTransactionAmount,
        TransactionID, Status)
    VALUES (merchantrefid, terminalnodeid, mastertransactionid, refundtransactionamount, transactionid, status)
    RETURNING Id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_MomoPayHoldRefundRequestUpdate(id bigint DEFAULT NULL, merchantrefid bigint DEFAULT NULL,
    terminalnodeid bigint DEFAULT NULL, mastertransactionid bigint DEFAULT NULL, refundtransactionamount bigint DEFAULT NULL,
    transactionid bigint DEFAULT NULL, status int DEFAULT NULL)
RETURNS bigint AS $$
#variable_conflict use_variable
BEGIN
    UPDATE MomoPayHoldRefundRequest r SET MerchantRefID = merchantrefid, TerminalNodeId = terminalnodeid,
            MasterTransactionId = mastertransactionid, RefundTransactionAmount = refundtransactionamount,
            TransactionID = transactionid, Status = status
        WHERE r.Id = solranex_MomoPayHoldRefundRequestUpdate.id;
    RETURN id;
END
$$ LANGUAGE plpgsql;
