namespace Common.Constants
{
    /// <summary>
    /// Services of the PWMS (tahweel wallet) the Cube calls; the name is the last part of the service address.
    /// </summary>
    public enum PWMSCommunicatorActions
    {
        /// <summary>
        /// Names end the service address, so renaming a member changes the call; inserting one
        /// shifts the numbers after it.
        /// </summary>
        GetFees,
        StartMerchantTransferWSDLMobileXchange,
        OTPConfirm,
        SaveTahweelScheme,
        TahweelSchemeDelete,
        UpdateMaintenanceMode,
        CheckWalletNumber,
        UnRegisterMobile,
        Deposit,
        ForceAdvice
    }
}
