namespace SOLRANEX.ISOEngine
{
    /// <summary>
    /// One subfield of a structured field: an identifier and its value.
    /// Written as the identifier (4 characters), a 3-digit length and the value.
    /// </summary>
    public class SubField
    {
        public string Id { get; set; }

        public string Value { get; set; }

        public SubField()
        {
        }

        public SubField(string id, string value)
        {
            Id = id;
            Value = value;
        }

        public override string ToString()
        {
            string value = Value ?? string.Empty;
            // Id "7" with value "ab" gives "0007002ab". Ids longer than 4 aren't cut, and
            // ParseSubFieldList reads back only ids within 4 characters and values within 999.
            return (Id ?? string.Empty).PadLeft(4, '0') + value.Length.ToString("000") + value;
        }
    }
}
