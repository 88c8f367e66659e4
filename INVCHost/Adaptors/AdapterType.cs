namespace INVCHost.Adaptors
{
    /// <summary>The adapter that reaches an online biller (BillerConfiguration.AdapterType).</summary>
    public enum AdapterType
    {
        Online = 1,
        Elmelia = 2
    }
}
