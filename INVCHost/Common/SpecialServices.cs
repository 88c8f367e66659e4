namespace INVCHost
{
    /// <summary>Service.ExternalServiceId values of a goods/services biller's account-opening services.</summary>
    public enum SpecialServices
    {
        NewAccountWithPredefinedRefNo = 1,
        NewAccountWithGeneratedRefNo = 2
    }
}
