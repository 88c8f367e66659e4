namespace Common.Constants.Resources
{
    /// <summary>
    /// Names of audited fields (DataAudit.FieldName) the approval pipeline treats apart.
    /// </summary>
    public static class DataAuditFields
    {
        /// <summary>
        /// An entity-qualified name with a dot; BankId below is bare.
        /// </summary>
        public const string Merchant_Logo = "Merchant.Logo";
        public const string BankId = "BankId";
    }
}
