namespace SOLRANEX.Utilities
{
    /// <summary>
    /// Lookup transaction types (ids of TransactionTypeUtility.TransactionTypeLookupList), sent by name in the notifications to merchants.
    /// </summary>
    public enum TransactionTypeLookup
    {
        /// <summary>
        /// The numbers must equal the ids of TransactionTypeUtility.TransactionTypeLookupList.
        /// Names are sent to merchants, so renaming a member changes the notification text. The ids
        /// 5, 21, 22 and 30 have no member.
        /// </summary>
        Sale = 1,
        Refund = 2,
        VoidSale = 3,
        VoidRefund = 4,
        MeezaDigitalReceiveP = 6,
        MeezaDigitalSend = 7,
        MeezaDigitalReceiveM = 8,
        DepositSend = 9,
        DepositReceive = 10,
        Reversal = 11,
        MeezaDigitalRefund = 12,
        MeezaDigitalRefundM = 13,
        M2MRefundReceive = 14,
        MVisaP2M = 15,
        MVisaP2MRefund = 16,
        SaleMeeza = 17,
        RefundMeeza = 18,
        OfflineRefundMeeza = 19,
        Cash = 20,
        AuthorizeSale = 23,
        CaptureSale = 24,
        VoidAuthorize = 25,
        AuthorizeCapture = 26,
        ATMCashOut = 27,
        ATMCashIn = 28,
        ATMCashOutReversal = 29,
        DisputeDebit = 31,
        DisputeCredit = 32,
        MeezaAuthorization = 33,
        MeezaCompletion = 34,
        SaleWithInstallments = 35,
        CashCollection = 36,
        SalePoint = 37,
        VoidPoint = 38,
        MVisaP2MReversal = 39,
        BenefitSale = 40,
        NotifyInvoice = 41,
        AggregatorCommission = 998,
        SaleMOTO = 1001
    }
}
