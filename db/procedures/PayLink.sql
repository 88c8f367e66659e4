-- issue 24: the pay page's card payments that wait for the card holder's 3-D Secure authentication.
CREATE OR REPLACE FUNCTION solranex_ThreeDSTransactionInsert(txnguid uuid, merchantrefid int, terminalid numeric,
    gatewaytype varchar DEFAULT NULL, threedsid varchar DEFAULT NULL, threedsxid varchar DEFAULT NULL,
    threedsenrolled varchar DEFAULT NULL, paymentserverurl varchar DEFAULT NULL, command text DEFAULT NULL,
    responseurl varchar DEFAULT NULL, paymentrequest text DEFAULT NULL)
RETURNS bigint AS $$
    INSERT INTO ThreeDSTransaction (TxnGuid, MerchantRefId, TerminalId, GatewayType, ThreeDSId, ThreeDSXID, ThreeDSEnrolled,
        PaymentServerURL, Command, ResponseURL, PaymentRequest)
    VALUES (txnguid, merchantrefid, terminalid, gatewaytype, threedsid, threedsxid, threedsenrolled, paymentserverurl, command,
        responseurl, paymentrequest)
    RETURNING TxnId
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_ThreeDSTransactionSelectByGuid(txnguid uuid)
RETURNS SETOF ThreeDSTransaction AS $$
    SELECT * FROM ThreeDSTransaction t WHERE t.TxnGuid = solranex_ThreeDSTransactionSelectByGuid.txnguid
$$ LANGUAGE sql;

-- A waiting payment gets its final status once: answers the number of rows changed (0 when it no longer waited).
CREATE OR REPLACE FUNCTION solranex_ThreeDSTransactionUpdateStatus(txnid bigint, txnstatus int)
RETURNS int AS $$
    WITH changed AS (
        UPDATE ThreeDSTransaction t SET TxnStatus = solranex_ThreeDSTransactionUpdateStatus.txnstatus, UpdateDate = now()
        WHERE t.TxnId = solranex_ThreeDSTransactionUpdateStatus.txnid AND t.TxnStatus = 0
        RETURNING 1)
    SELECT count(*)::int FROM changed
$$ LANGUAGE sql;

-- The merchant's store at the loyalty points host, and the share of a payment that touch points paid.
CREATE OR REPLACE FUNCTION solranex_TouchPointAccountSelect(id bigint)
RETURNS SETOF TouchPointAccount AS $$
    SELECT * FROM TouchPointAccount t WHERE t.Id = solranex_TouchPointAccountSelect.id
$$ LANGUAGE sql;

CREATE OR REPLACE FUNCTION solranex_PointDetailInsert(pointtransactionid bigint, cardtransactionid bigint,
    redeemedtouchpoints numeric, totalamountbypoint numeric, totalamountbycard numeric)
RETURNS bigint AS $$
    INSERT INTO PointDetail (PointTransactionId, CardTransactionId, RedeemedTouchPoints, TotalAmountByPoint, TotalAmountByCard)
    VALUES (pointtransactionid, cardtransactionid, redeemedtouchpoints, totalamountbypoint, totalamountbycard)
    RETURNING PointTransactionId
$$ LANGUAGE sql;

-- The merchant's account at the Benefit gateway.
CREATE OR REPLACE FUNCTION solranex_BenefitAccountSelectByMerchantID(merchantid numeric)
RETURNS SETOF BenefitAccount AS $$
    SELECT * FROM BenefitAccount b WHERE b.MerchantId = solranex_BenefitAccountSelectByMerchantID.merchantid ORDER BY b.Id LIMIT 1
$$ LANGUAGE sql;
