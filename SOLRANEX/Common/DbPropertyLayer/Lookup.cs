namespace Common.DbPropertyLayer
{
    /// <summary>
    /// One item of a lookup list: the text shown and the value kept.
    /// </summary>
    public class Lookup
    {
        public virtual string DisplayName { get; set; }
        /// <summary>
        /// A string, so numeric keys are carried as text and must be parsed by the reader.
        /// </summary>
        public virtual string Value { get; set; }
    }
}
