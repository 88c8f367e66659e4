-- The portal's search of MoMo refunds (issue 21; MomoPayRefundTxnDetailsDbHelper.GetAllMomoPayRefundTxnsDetails): the
-- stages of refunds that issue 18's MoMo services record in MomoPayRefundTxnDetails.

-- A page of the stages of a merchant's and terminal's refunds, of a refund or master transaction and of a day, newest
-- first, with the merchant's and terminal's ids and the count of the search.
CREATE OR REPLACE FUNCTION solranex_SelectAllMomoPayRefundTxnDetails(displaylength int DEFAULT 10, displaystart int DEFAULT 0,
    merchantrefid bigint DEFAULT NULL, terminalnodeid bigint DEFAULT NULL, transactionid bigint DEFAULT NULL,
    mastertransactionid bigint DEFAULT NULL, datetime timestamp DEFAULT NULL)
RETURNS TABLE (Id bigint, Stage int, Status int, Reason text, MerchantRefId bigint, TerminalNodeId bigint,
    TransactionId bigint, MasterTransactionId bigint, DateTime timestamp, TransactionAmount bigint,
    TransactionDeliveryAmount bigint, TransactionLogisticFees bigint, TransactionCommissionAmount bigint,
    MerchantId numeric, TerminalId numeric, TotalCount int) AS $$
    SELECT r.Id, r.Stage, r.Status, r.Reason, r.MerchantRefId, r.TerminalNodeId, r.TransactionId, r.MasterTransactionId,
           r.DateTime, r.TransactionAmount, r.TransactionDeliveryAmount, r.TransactionLogisticFees,
           r.TransactionCommissionAmount, m.MerchantId::numeric, t.TerminalId::numeric, (count(*) OVER ())::int
    FROM MomoPayRefundTxnDetails r
    LEFT JOIN Merchant m ON m.MerchantRefId = r.MerchantRefId
    LEFT JOIN Terminal t ON t.NodeId = r.TerminalNodeId
    WHERE (solranex_SelectAllMomoPayRefundTxnDetails.merchantrefid IS NULL OR r.MerchantRefId = solranex_SelectAllMomoPayRefundTxnDetails.merchantrefid)
      AND (solranex_SelectAllMomoPayRefundTxnDetails.terminalnodeid IS NULL OR r.TerminalNodeId = solranex_SelectAllMomoPayRefundTxnDetails.terminalnodeid)
      AND (solranex_SelectAllMomoPayRefundTxnDetails.transactionid IS NULL OR r.TransactionId = solranex_SelectAllMomoPayRefundTxnDetails.transactionid)
      AND (solranex_SelectAllMomoPayRefundTxnDetails.mastertransactionid IS NULL OR r.MasterTransactionId = solranex_SelectAllMomoPayRefundTxnDetails.mastertransactionid)
      AND (solranex_SelectAllMomoPayRefundTxnDetails.datetime IS NULL OR r.DateTime::date = solranex_SelectAllMomoPayRefundTxnDetails.datetime::date)
    ORDER BY r.Id DESC
    OFFSET greatest(displaystart, 0) LIMIT CASE WHEN displaylength > 0 THEN displaylength END
$$ LANGUAGE sql;
