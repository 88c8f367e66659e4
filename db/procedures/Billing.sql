-- Procedures of SOLRANEX.DBHelper.BillingReportDBHelper (issue 19): the fees of a bank's merchants in a month. A fee
-- (Fees) of the bank is named by its TypeValue (Common.Constants.FeesConstants): 1 card sale, 2 card void, 3 card
-- refund, 51 monthly subscription; IsSystem the system's fees of the bank, else the bank's own. Fees are in major
-- units, the answers in the minor unit of the currency.

-- Per merchant and transaction type, the approved transactions of the period: their count, amount and fees, with the
-- system's fee of their kind (a percentage of the amount kept between its minimum and maximum, plus a flat fee).
CREATE OR REPLACE FUNCTION solranex_TransactionTotalAmountFees(bankid bigint DEFAULT NULL, startdate timestamp DEFAULT NULL,
    enddate timestamp DEFAULT NULL)
RETURNS TABLE (MerchantId bigint, MerchantName varchar, TxnTypeId int, TransactionCount int, TotalAmount numeric,
    FeeAmount numeric) AS $$
    SELECT m.MerchantId::bigint, m.MerchantName, t.TxnTypeId, count(*)::int, coalesce(sum(t.Amount), 0),
           coalesce(sum(round((coalesce(f.FlatFee, 0)
               + greatest(coalesce(f.PercentMin, 0), least(coalesce(nullif(f.PercentMax, 0), 'Infinity'::numeric),
                   t.Amount / power(10::numeric, coalesce(c.DecimalPlace, 2)) * coalesce(f.Percentage, 0) / 100)))
               * power(10::numeric, coalesce(c.DecimalPlace, 2)))) FILTER (WHERE f.Id IS NOT NULL), 0)
    FROM Transactions t
    JOIN Merchant m ON m.MerchantRefId = t.MerchantRefId
    LEFT JOIN Currency c ON c.NumericCode = t.CurrencyId
    LEFT JOIN Fees f ON f.BankId = m.BankId AND f.IsSystem
        AND f.TypeValue = CASE t.TxnTypeId WHEN 1 THEN 1 WHEN 3 THEN 2 WHEN 2 THEN 3 END
    WHERE m.BankId = solranex_TransactionTotalAmountFees.bankid AND t.ResponseCode = 0
      AND t.Date >= solranex_TransactionTotalAmountFees.startdate AND t.Date < solranex_TransactionTotalAmountFees.enddate
    GROUP BY m.MerchantId, m.MerchantName, t.TxnTypeId
    ORDER BY m.MerchantId, t.TxnTypeId
$$ LANGUAGE sql;

-- The month's subscription fee of each merchant of the bank that existed by the end of the month.
CREATE OR REPLACE FUNCTION solranex_GetSubscriptionFeesAmount(bankid bigint DEFAULT NULL, issystem boolean DEFAULT true,
    bydate timestamp DEFAULT NULL)
RETURNS TABLE (MerchantRefId int, MerchantName varchar, SubscriptionDate timestamp, FeeAmount numeric) AS $$
    SELECT m.MerchantRefId, m.MerchantName, date_trunc('month', bydate),
           round(coalesce(f.FlatFee, 0) * power(10::numeric, coalesce(c.DecimalPlace, 2)))
    FROM Merchant m
    JOIN Fees f ON f.BankId = m.BankId AND f.IsSystem = coalesce(solranex_GetSubscriptionFeesAmount.issystem, true)
        AND f.TypeValue = 51
    LEFT JOIN ConfParameter p ON p.BankId = m.BankId AND p.ParamKey = 'DefaultCurrencyCode'
    LEFT JOIN Currency c ON c.Code = p.ParamValue
    WHERE m.BankId = solranex_GetSubscriptionFeesAmount.bankid AND NOT m.IsDeleted
      AND m.CreationDate < date_trunc('month', bydate) + interval '1 month'
    ORDER BY m.MerchantName
$$ LANGUAGE sql;
