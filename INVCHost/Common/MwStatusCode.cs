namespace INVCHost
{
    /// <summary>Status of the Cube's answer to FetchMerchantDetails (FetchMerchantDetailsResponse.Status).</summary>
    public enum MwStatusCode
    {
        Success = 0,
        Failed = 1
    }
}
