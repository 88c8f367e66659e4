namespace Common.Message.IntegrationMessages.Invoice
{
    /// <summary>
    /// A field of a biller service as the invoice host defines it, with the value entered.
    /// </summary>
    public class FieldExData
    {
        public long Id { get; set; }
        public string Value { get; set; }
        public string PlaceHolder { get; set; }
        public string FieldName { get; set; }
        public string DataType { get; set; }
        public string SubType { get; set; }
        /// <summary>
        /// Order gives the fields' position. Id, not FieldName, is what AccountFieldId matches.
        /// </summary>
        public int Order { get; set; }
        public bool Required { get; set; }
    }
}
