namespace INVCHost.Adaptors
{
    /// <summary>Product ids of the insurer's single-premium products (RetrievePremiumResponse.productId).</summary>
    public enum GarvirelSBProductsEnum
    {
        Lumpsum = 400
    }
}
