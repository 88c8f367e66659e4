namespace Common.Constants
{
    /// <summary>
    /// Constants of the digital (Meeza) QR.
    /// </summary>
    public static class QRConstants
    {
        /// <summary>ISO 4217 numeric code of the only currency a live digital QR is issued in (EGP).</summary>
        public const string TransactionCurrency = "818";

        /// <summary>ISO 3166 country code written in the QR (tag 58).</summary>
        public const string CountryCode = "EG";

        /// <summary>Globally unique identifier of the Cube's merchant account information template (tag 26, sub-tag 00).</summary>
        public const string MerchantAccountGuid = "EG.SOLRANEX.CUBE";
    }
}
