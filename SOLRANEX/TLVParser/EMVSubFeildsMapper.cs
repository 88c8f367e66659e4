using System.Collections.Generic;
using System.Linq;
using System.Text;
using SOLRANEX.ISOEngine;

namespace SOLRANEX.TLVParser
{
    /// <summary>
    /// Carries EMV data objects in an ISO field as subfields (tag as 4-character id, 3-digit length,
    /// value hex) and back to BER-TLV.
    /// </summary>
    public static class EMVSubFeildsMapper
    {
        public static string MapEMVTagsTOSubFields(List<TLVObject> tlvList)
        {
            // A null list gives an empty string rather than an error.
            if (tlvList == null) return string.Empty;
            return MessageFactory.Instance.BuildSubFieldList(tlvList.Select(t => new EMVTagSubField(t).ToSubField()));
        }

        public static string EMVListToString(List<EMVTagSubField> subFields)
        {
            var sb = new StringBuilder();
            if (subFields != null)
                foreach (var s in subFields.Where(s => !string.IsNullOrEmpty(s.Tag)))
                    sb.Append(s.ToTLV());
            return sb.ToString();
        }
    }
}
