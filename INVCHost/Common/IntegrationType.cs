namespace INVCHost
{
    /// <summary>How a biller's invoices are kept (BillerConfiguration.IntegrationType).</summary>
    public enum IntegrationType
    {
        Offline = 0,
        Online = 1,
        Services = 2,
        Goods = Services
    }
}
