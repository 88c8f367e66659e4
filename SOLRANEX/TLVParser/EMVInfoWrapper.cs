using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SOLRANEX.TLVParser
{
    /// <summary>
    /// The EMV data a terminal read from a chip card (ICCardSystemRelatedData): the TLV list and the
    /// card details taken from it.
    /// </summary>
    public abstract class EMVInfoWrapper
    {
        public const string TagApplicationIdentifier = "4F";
        public const string TagApplicationLabel = "50";
        public const string TagTrack2Equivalent = "57";
        public const string TagCardholderName = "5F20";
        public const string TagPanSequenceNumber = "5F34";
        public const string TagDedicatedFileName = "84";
        public const string TagTransactionPinData = "99";
        public const string TagTerminalAid = "9F06";
        public const string TagApplicationPreferredName = "9F12";
        public const string TagCvmResults = "9F34";

        public List<TLVObject> ExtractedTLVList { get; set; }

        /// <summary>
        /// Clear PIN block (hex) entered on the terminal for online verification.
        /// </summary>
        public string OnlinePinBlock { get; set; }

        public string CardHolderName { get; set; }

        public string ApplicationID { get; set; }

        public string ApplicationName { get; set; }

        public string ApplicationLabel { get; set; }

        public bool SignatureRequired { get; set; }

        /// <summary>
        /// Track 2 equivalent data with '=' as separator.
        /// </summary>
        public string Track2Data { get; set; }

        /// <summary>
        /// PAN sequence number as 3 digits.
        /// </summary>
        public string CardSeqNum { get; set; }

        protected EMVInfoWrapper()
        {
            // Starts empty so GetTag works before LoadData runs.
            ExtractedTLVList = new List<TLVObject>();
        }

        /// <summary>
        /// Reads the terminal's EMV data and fills the list and the card details.
        /// </summary>
        public abstract void LoadData(string data);

        public TLVObject GetTag(string tag)
        {
            // Returns the first match. When nested templates repeat a tag, the earliest in the
            // data wins.
            return ExtractedTLVList == null ? null : ExtractedTLVList.FirstOrDefault(t => t.TagStr == tag);
        }

        protected void ExtractCardDetails()
        {
            OnlinePinBlock = ValueOf(TagTransactionPinData);
            CardHolderName = TextOf(TagCardholderName);
            // Falls back from 4F to 84 to 9F06. ValueOf returns null for an empty value, so an
            // empty tag also moves on to the next.
            ApplicationID = ValueOf(TagApplicationIdentifier) ?? ValueOf(TagDedicatedFileName) ?? ValueOf(TagTerminalAid);
            ApplicationLabel = TextOf(TagApplicationLabel);
            // Uses the label when no preferred name is present or it is empty.
            ApplicationName = TextOf(TagApplicationPreferredName) ?? ApplicationLabel;

            string track2 = ValueOf(TagTrack2Equivalent);
            // The D separator becomes '=' and the trailing F pad is removed: "123456D2512101F"
            // gives "123456=2512101".
            Track2Data = track2 == null ? null : track2.Replace('D', '=').TrimEnd('F');

            string seq = ValueOf(TagPanSequenceNumber);
            // Always three digits: "01" gives "001".
            CardSeqNum = seq == null ? null : seq.PadLeft(3, '0');

            // CVM results: first byte is the CVM performed; 1E signature, 03 and 05 offline PIN and signature
            string cvm = ValueOf(TagCvmResults);
            // Reset first so a second load does not keep an earlier result.
            SignatureRequired = false;
            if (!string.IsNullOrEmpty(cvm) && cvm.Length >= 2)
            {
                // The mask keeps the low six bits, the method code, and drops the condition flags:
                // 0x5E gives 0x1E.
                int method = System.Convert.ToInt32(cvm.Substring(0, 2), 16) & 0x3F;
                SignatureRequired = method == 0x1E || method == 0x03 || method == 0x05;
            }
        }

        private string ValueOf(string tag)
        {
            TLVObject t = GetTag(tag);
            // An empty value is treated as absent, so callers can chain with ??.
            return t == null || string.IsNullOrEmpty(t.Value) ? null : t.Value;
        }

        private string TextOf(string tag)
        {
            TLVObject t = GetTag(tag);
            if (t == null || string.IsNullOrEmpty(t.Value)) return null;
            // Decoded as ASCII and trimmed, for names and labels padded with spaces.
            return Encoding.ASCII.GetString(t.ValueBytes).Trim();
        }
    }
}
