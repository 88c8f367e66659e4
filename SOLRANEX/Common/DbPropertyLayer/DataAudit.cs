namespace Common.DbPropertyLayer
{
    /// <summary>
    /// One changed field of an audited request: its name with the old and new values.
    /// </summary>
    public class DataAudit
    {
        public virtual string FieldName { get; set; }

        /// <summary>
        /// Old and new values are strings, whatever the field's own type.
        /// </summary>
        public virtual string FieldOldValue { get; set; }

        public virtual string FieldNewValue { get; set; }
    }
}
