/*
 * A field definition that services reuse through ServiceField: its name, data type, subtype and
 * placeholder texts.
 */
namespace DAL
{
    public class Field
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string DataType { get; set; }
        public string SubType { get; set; }
        public string PlaceHolder { get; set; }
        public string PlaceHolderAr { get; set; }
    }
}
