using System.Collections.Generic;
using Portal.ViewModels;

namespace PWMS.QRParser
{
    /// <summary>
    /// Reads the data objects of an EMV merchant-presented QR payload (ID "00".."99", length "01".."99", value) and the
    /// Additional Data Field Template (ID 62) made of them.
    /// </summary>
    public static class Parser
    {
        /// <summary>The data objects of the payload in their order; parsing stops at the first malformed object.</summary>
        public static List<TlvEntry> ParseISO(string payload)
        {
            var entries = new List<TlvEntry>();
            var position = 0;
            while (payload != null && position + 4 <= payload.Length)
            {
                var id = payload.Substring(position, 2);
                if (!int.TryParse(payload.Substring(position + 2, 2), out var length) || length < 0 || position + 4 + length > payload.Length)
                    break;
                entries.Add(new TlvEntry { Id = id, Value = payload.Substring(position + 4, length) });
                position += 4 + length;
            }
            return entries;
        }

        /// <summary>
        /// The Additional Data Field Template from its sub-objects (EMV QRCPS: 01 bill number, 02 mobile number, 03 store
        /// label, 04 loyalty number, 05 reference label, 06 customer label, 07 terminal label, 08 purpose of transaction,
        /// 09 additional consumer data request). A list holding the template object itself (ID 62) is read through it.
        /// </summary>
        public static AdditionalDataFieldTemplate ComposeAdditionalDataFieldTemplate(List<TlvEntry> entries)
        {
            if (entries == null)
                return null;
            var template = entries.Find(e => e.Id == "62");
            if (template != null)
                entries = ParseISO(template.Value);

            var result = new AdditionalDataFieldTemplate();
            foreach (var entry in entries)
            {
                switch (entry.Id)
                {
                    case "01": result.BillNumber = entry.Value; break;
                    case "02": result.MobileNumber = entry.Value; break;
                    case "03": result.StoreLabel = entry.Value; break;
                    case "04": result.LoyaltyNumber = entry.Value; break;
                    case "05": result.ReferenceLabel = entry.Value; break;
                    case "06": result.CustomerLabel = entry.Value; break;
                    case "07": result.TerminalLabel = entry.Value; break;
                    case "08": result.PurposeOfTransaction = entry.Value; break;
                    case "09": result.AdditionalConsumerDataRequest = entry.Value; break;
                }
            }
            return result;
        }
    }
}
