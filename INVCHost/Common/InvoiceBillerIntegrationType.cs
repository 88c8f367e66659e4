namespace INVCHost
{
    /// <summary>The biller integration types as FetchInvoice names them; the values of IntegrationType.</summary>
    public enum InvoiceBillerIntegrationType
    {
        Offline = IntegrationType.Offline,
        Online = IntegrationType.Online,
        Goods = IntegrationType.Goods,
        Services = IntegrationType.Services
    }
}
