namespace Common.Constants
{
    /// <summary>
    /// The texts that describe one audited field change (string.Format with the field's name, then its old and/or new value).
    /// </summary>
    public static class AuditDetailsConstants
    {
        /// <summary>A field added, enabled or disabled: {0} field name, {1} its value.</summary>
        public const string MessageForAdd = "{0}: {1}";

        /// <summary>A field changed: {0} field name, {1} old value, {2} new value.</summary>
        public const string DefaultMessage = "{0} changed from '{1}' to '{2}'";
    }
}
