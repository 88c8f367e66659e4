namespace Portal.Models
{
    /// <summary>One choice of a multi-select control (MultiSelectModel.Items).</summary>
    public class MultiSelectItem
    {
        public string DisplayName { get; set; }
        /// <summary>
        /// Value identifies the choice, and DisplayName is the text shown for it.
        /// </summary>
        public string Value { get; set; }
        public bool Selected { get; set; }
    }
}
