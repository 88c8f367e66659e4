namespace PayInterface.Communicators
{
    /// <summary>
    /// The Cube actions that the pay page calls: each is posted to {CubeServerUrl}/Cube/{action name}, where the
    /// CubeServer dispatcher runs the Cube operation of that name.
    /// </summary>
    public enum CubeCommunicatorActions
    {
        FetchOrderDetails,
        CheckPaymentMethod,
        FetchMerchantDetails,
        GenerateQR,
        InitiateOrder,
        DorreNoCard,
        Fetch3DTransaction,
        CheckTxnStatus,
        ConfirmPaymentOrder,
        CheckCardBalanceForPoint,
        GenerateOTPForPoint,
        PayOnDelivery,
        SendMobilePayOTP,
        CheckMobilePayOTP,
        AnonymousSecureHashOperations,
        GetAllCardsForCustomerToken,
        InitiateSamsungPay,
        RequestToPay,
        SendSms,
        GetLocalInvoice,
        GetYallaCode,
        ApplePayStartSession,
        DorreNoBenefit,
        CheckBenefitTxnStatus,
        GetCurrencyList
    }
}
