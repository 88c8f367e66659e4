using SOLRANEX.ISOEngine;

namespace SOLRANEX.TLVParser
{
    /// <summary>
    /// An EMV data object carried as a subfield of an ISO field: the tag is the subfield id,
    /// the value its hex.
    /// </summary>
    public class EMVTagSubField
    {
        public string Tag { get; set; }

        public string Value { get; set; }

        public EMVTagSubField(SubField subField)
        {
            // Leading zeros of the 4-character id are dropped, then one is added back for an even
            // length: "0057" gives "57", "000F" gives "0F".
            Tag = (subField.Id ?? string.Empty).TrimStart('0');
            if (Tag.Length % 2 != 0) Tag = "0" + Tag;
            Value = subField.Value;
        }

        public EMVTagSubField(TLVObject tlv)
        {
            Tag = tlv.TagStr;
            Value = tlv.Value;
        }

        public TLVObject ToTLV()
        {
            return new TLVObject(Tag, Value);
        }

        public SubField ToSubField()
        {
            // Padded back to 4 characters: "57" gives "0057".
            return new SubField(Tag.PadLeft(4, '0'), Value);
        }
    }
}
